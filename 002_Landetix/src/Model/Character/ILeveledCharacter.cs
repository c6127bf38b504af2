/*
 * Extends ICharacter with the state of one owned instance: InstanceID, current stats, level and
 * exp, active skill level, luck, inherited trait slots, and character type maturity. Each Add
 * method takes an amount and returns a uint. Luck is the only settable property.
 */
namespace Landetix.Model.Character
{
	using System.Collections.Generic;
	
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	
	public interface ILeveledCharacter : ICharacter
	{
		uint InstanceID {get;}
		uint ActiveSkillLevel {get;}
		uint Attack {get;}
		uint Defense {get;}
		uint Wisdom {get;}
		uint Life {get;}
		
		uint CharacterLevel {get;}
		uint CharacterMaxLevel {get;}
		uint ActiveSkillMaxLevel {get;}
		uint CharacterExp {get;}
		uint CharacterExpOfCurrentLevel {get;}
		bool IsCharacterAtMaxLevel {get;}
		bool IsCharacterAtEnhancementLevelMax {get;}
		bool IsActiveSkillAtMaxLevel {get;}
		/// <summary>
		/// Three required exp figures: for the current level, its difference, and for the max
		/// level.
		/// </summary>
		uint RequiredCharacterExpOfCurrentLevel {get;}
		uint RequiredCharacterExpDiffOfCurrentLevel {get;}
		uint RequiredCharacterExpOfMaxLevel {get;}
		
		uint Luck {get; set;}
		/// <summary>
		/// The slots are an array; GetInheritedTraitSlotByID finds one by id, and
		/// GetInheritedTraits returns a uint-to-uint dictionary.
		/// </summary>
		IInheritedTraitSlot[] InheritedTraitSlots {get;}
		uint LuckLifeBonus {get;}
		
		bool IsCharacterOnMaturePhase {get;}
		uint CurrentCharacterTypeID {get;}
		
		uint CurrentCharacterTypeMaturityMax {get;}
		uint CharacterTypeMaturity {get;}
		IList<uint> MaturedCharacterTypeIDs {get;}
		IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects {get;}
		bool IsCharacterTypeMatured {get;}
		CharacterTypeModel CurrentCharacterTypeModel {get;}
		
		CharacterModel CharacterModel {get;}
		uint CharacterLimitBreakLevel {get;}
		
		uint AddExp(uint exp);
		uint AddActiveSkillLevel(uint level);
		uint AddLuck(uint luck);
		IDictionary<uint, uint> GetInheritedTraits();
		IInheritedTraitSlot GetInheritedTraitSlotByID(uint id);
		uint AddCharacterTypeMaturity(uint maturity);
		/// <summary>
		/// Reads a character type effect value as a uint for one CharacterModel.Properties key.
		/// </summary>
		uint GetCharacterTypeEffect(CharacterModel.Properties property);
	}
}
