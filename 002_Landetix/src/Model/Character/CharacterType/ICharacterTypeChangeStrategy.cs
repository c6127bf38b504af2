/*
 * Given a settable BaseCharacter, reports whether its type can change and lists the possible
 * character types and potential character types.
 */
namespace Landetix.Model.Character.CharacterType
{
	using System.Collections.Generic;
	
	public interface ICharacterTypeChangeStrategy
	{
		IUserCharacter BaseCharacter {get; set;}
		
		bool IsTypeChangable {get;}
		IList<CharacterTypeModel> PossibleCharacterTypes {get;}
		IList<CharacterTypeModel> PossiblePotentialCharacterTypes {get;}
	}
}
