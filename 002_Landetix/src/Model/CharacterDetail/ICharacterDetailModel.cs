/*
 * Read-only detail snapshot of a character: stats, rarity, level and max level, luck and its life
 * bonus, resistance, trait model, inherited slots, character type and matured type ids. Every
 * member is get-only.
 */
namespace Landetix.Model.CharacterDetail
{
	using System.Collections.Generic;
	using Landetix.Model.Character;
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	
	public interface ICharacterDetailModel
	{
		uint Life {get;}
		uint Defense {get;}
		uint Attack {get;}
		uint Wisdom {get;}
		uint Rarity {get;}
		uint Level {get;}
		uint MaxLevel {get;}
		uint Luck {get;} 
		uint LuckLifeBonus {get;}
		IResistance ResistanceModel {get;}
		
		CharacterModel CharacterModel {get;}
		TraitModel TraitModel {get;}
		IInheritedTraitSlot[] InheritedTraitSlots {get;}
		CharacterTypeModel CharacterTypeModel {get;}
		
		IList<uint> MaturedCharacterTypeIDs {get;}
	}	
}
