/*
 * Read-only id, name, condition byte and battle message of a character type effect.
 */
namespace Landetix.Model.Character.CharacterType
{
	public interface ICharacterTypeEffect
	{
		uint ID {get;}
		string Name {get;}
		byte ConditionID {get;}
		string BattleMessage {get;}
	}
}
