/*
 * Condition under which a character type effect applies; InDeck is 1.
 */
namespace Landetix.Model.Character.CharacterType
{
	public enum CharacterTypeEffectCondition
	{
		InDeck = 1,
	}
}
