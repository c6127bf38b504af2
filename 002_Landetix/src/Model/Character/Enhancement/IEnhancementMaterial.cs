/*
 * One enhancement material: a fixed exp amount and name, plus luck and maturity effects and
 * warnings computed against a given user character.
 */
namespace Landetix.Model.Character.Enhancement
{
	using System.Collections.Generic;
	
	public interface IEnhancementMaterial
	{
		uint EnhancementExp {get;}
		string Name {get;}
		
		uint GetLuckEffect(IUserCharacter userCharacter);
		uint GetCharacterTypeMaturityEffect(IUserCharacter userCharacter);
		
		IList<IEnhancementMaterialWarning> GetEnhancementMaterialWarnings(IUserCharacter baseCharacter);
	}
}
