/*
 * Computes the luck a material character gives to a base character.
 */
namespace Landetix.Model.Character.Enhancement
{
	public interface IEnhancementMaterialCharacterLuckStrategy
	{
		uint GetMaterialLuck(IUserCharacter baseCharacter, IUserCharacter materialCharacter);
	}
}
