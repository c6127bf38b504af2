/*
 * A deck-organized user character that also exposes an IUserCharacter as UserCharacter.
 */
namespace Landetix.Model.Character
{
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	
	public interface IOrganizedUserCharacter : ICharacter, ILeveledCharacter, IOrganizedInDeck, IUserCharacter
	{
		IUserCharacter UserCharacter {get;}
	}
}
