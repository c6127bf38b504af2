/*
 * Read-only status of a character shown together with the items it requires: identity, character
 * type, level, exp figures and a list of user required items.
 */
using ValueCharacterTypeViewType = Landetix.Model.Character.BaseCharacterCharacterTypeViewType;

namespace Landetix.Model.Character.Evolution
{
	using System.Collections.Generic;
	using Landetix.Model.Character.CharacterType;
	
	public interface IItemRequiredCharacterStatusViewModel
	{
		uint CharacterID {get;}
		uint CharacterAttributeID {get;}
		uint CharacterBelongingTo {get;}
		uint CharacterRarity {get;}
		string CharacterName {get;}
		string CharacterNickname {get;}
		CharacterTypeModel CharacterTypeModel {get;}
		uint CharacterCurrentLevel {get;}
		uint CharacterMaxLevel {get;}
		uint EnhancementLevelMax {get;}
		
		uint CharacterExpDiffForCurrentLevel {get;}
		uint CharacterExpForCurrentLevel {get;}
		
		/// <summary>
		/// Each IUserRequiredItem sets a required Num against the counts the player holds.
		/// </summary>
		IList<IUserRequiredItem> UserRequiredItems {get;}
		
		/// <summary>
		/// Typed through the ValueCharacterTypeViewType alias declared above, which names
		/// BaseCharacterCharacterTypeViewType.
		/// </summary>
		ValueCharacterTypeViewType BaseCharacterCharacterTypeViewType {get;}
	}
}
