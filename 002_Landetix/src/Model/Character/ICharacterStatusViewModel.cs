/*
 * Status screen data for one character: identity, level, maturity, current stats, luck, rank ids,
 * trait and resistance view model lists, and the amounts an operation added. The Former stat
 * values and UnitID are nullable, unlike the current values, so they may be absent.
 */
using ValueCharacterTypeViewType = Landetix.Model.Character.BaseCharacterCharacterTypeViewType;

namespace Landetix.Model.Character
{
	using System;
	using System.Collections.Generic;
	
	using Landetix.Model.Character.Trait;
	using Landetix.Model.Character.CharacterType;
	
	public interface ICharacterStatusViewModel
	{
		/// <summary>
		/// Same tap channel as IBaseCharacterViewModel: OnCharacterTypeTapped takes a character
		/// type view model, and this event hands one to listeners.
		/// </summary>
		event Action<ICharacterTypeViewModel> CharacterTypeTapped;
		
		uint? FormerLife {get;}
		uint? FormerAttack {get;}
		uint? FormerWisdom {get;}
		uint? FormerDefense {get;}
		uint? FormerLuck {get;}
		
		byte? UnitID {get;}
		
		uint CharacterID {get;}
		uint CharacterAttributeID {get;}
		uint CharacterBelongingTo {get;}
		uint CharacterRarity {get;}
		string CharacterName {get;}
		string CharacterNickname {get;}
		uint CharacterCurrentLevel {get;}
		uint CharacterMaxLevel {get;}
		uint CharacterTypeMaturityMax {get;}
		uint CharacterTypeMaturity {get;}
		bool IsCharacterOnMaturePhase {get;}
		uint CharacterLife {get;}
		uint CharacterAttack {get;}
		uint CharacterWisdom {get;}
		uint CharacterDefense {get;}
		uint CharacterMaxLuck {get;}
		uint CharacterLuck {get;}
		CharacterTypeModel CharacterTypeModel {get;}
		uint CharacterAttackRankID {get;}
		uint CharacterDefenseRankID {get;}
		uint CharacterWisdomRankID {get;}
		uint CharacterExpDiffForCurrentLevel {get;}
		uint CharacterExpForCurrentLevel {get;}
		
		string BattleSkillName {get;}
		
		/// <summary>
		/// Traits come as separate innate and inherited lists, and IsInheritedTraitSlotOpened sits
		/// beside them.
		/// </summary>
		IList<ITraitViewModel> InnateTraitViewModels {get;}
		IList<ITraitViewModel> InheritedTraitViewModels {get;}
		IList<IResistanceViewModel> ResistanceViewModels {get;}
		
		/// <summary>
		/// Unlike the Former values, these added amounts are non-nullable uints.
		/// </summary>
		uint ExpAdded {get;}
		uint MaturityAdded {get;}
		uint MaxLevelAdded {get;}
		
		bool IsInheritedTraitSlotOpened {get;}
		
		ValueCharacterTypeViewType BaseCharacterCharacterTypeViewType {get;}
		
		void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel);
	}
}
