/*
 * Marks a deck member that holds a settable CharacterTypeEffectApplicationModel.
 */
namespace Landetix.Model.Character
{
	using Landetix.Model.Character.CharacterType;
	
	public interface IOrganizedInDeck
	{
		CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel {get; set;}
	}
}
