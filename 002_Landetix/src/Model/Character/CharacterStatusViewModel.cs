/*
 * Status view over a CharacterModel for display. Most properties forward to the wrapped character,
 * and the level-dependent stats are read at level 1. Progress values such as maturity, luck and
 * experience are fixed constants. The trait and resistance lists come from the caller already
 * built and are stored as they are. Callers may swap the wrapped character through Character and
 * set the nullable Former* values and UnitID afterwards. A tap on a character type goes through
 * OnCharacterTypeTapped to the CharacterTypeTapped event.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class CharacterStatusViewModel : ICharacterStatusViewModel
	{
        /// <summary>
        /// Starts with an empty handler, so OnCharacterTypeTapped can raise the event with no
        /// subscribers and needs no null check.
        /// </summary>
        public event Action<CharacterType.ICharacterTypeViewModel> CharacterTypeTapped = (ICharacterTypeViewModel characterTypeViewModel) => { };
		
		private CharacterModel character;
		
		public CharacterStatusViewModel (CharacterModel character, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels)
		{
			this.character = character;
            this.InnateTraitViewModels = innateTraitViewModels;
            this.InheritedTraitViewModels = inheritedTraitViewModels;
            this.ResistanceViewModels = resistanceViewModels;
            // The base type view type is set only here, to Simple, and has no public setter.
            this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
		}
		
		#region ICharacterStatusViewModel implementation
		public uint CharacterID
		{
			get { return this.character.CharacterID; }
		}
		
		public uint CharacterAttributeID
		{
			get { return character.AttributeID; }
		}

		public uint CharacterBelongingTo
        {
            get { return this.character.BelongingTo; }
		}
		
		public
		uint CharacterRarity {
			get { return character.Rarity; }
		}
		
		public
		string CharacterName {
			get { return character.Name; }
		}
		
		public
		string CharacterNickname {
			get { return character.Nickname; }
		}
		
		/// <summary>
		/// Fixed at 1, the same level that the life, attack, wisdom, defense and experience getters
		/// below pass to the character.
		/// </summary>
		public
		uint CharacterCurrentLevel {
			get { return 1; }
		}
		
		public
		uint CharacterTypeMaturityMax
        {
			get { return character.CharacterTypeMaturityMax; }
		}
		
		public
		uint CharacterTypeMaturity {
			get { return 0 ; }
		}

		public
		bool IsCharacterOnMaturePhase {
			get { return false; }
		}
		
		/// <summary>
		/// The character model computes the stat for level 1 on every read; nothing is cached.
		/// </summary>
		public
		uint CharacterLife {
			get { return character.GetLifeOfLevel(1); }
		}

		public
		uint CharacterAttack {
			get { return character.GetAtkOfLevel(1); }
		}

		public
		uint CharacterWisdom {
			get { return character.GetWisdomOfLevel(1); }
		}

		public
		uint CharacterDefense {
			get { return character.GetDefenseOfLevel(1); }
		}

		public
		uint CharacterMaxLuck {
			get { return character.LuckMax; }
		}

		public
		uint CharacterLuck {
			get { return 0; }
		}
		
		public
		CharacterTypeModel CharacterTypeModel {
			get { return this.character.CharacterTypeModel; }
		}
		
		/// <summary>
		/// The rank IDs come from the rank models the character holds for attack, defense and
		/// wisdom.
		/// </summary>
		public uint CharacterAttackRankID
		{
			get { return character.RankOfAttack.ID; }
		}
		
		public uint CharacterDefenseRankID
		{
			get { return character.RankOfDefense.ID; }
		}
		
		public uint CharacterWisdomRankID
		{
			get { return character.RankOfWisdom.ID; }
		}
		
		public 
		uint CharacterMaxLevel {
			get { return character.EnhancementLevelMax; }
		}

		public
		uint CharacterExpDiffForCurrentLevel {
			get { return character.GetRequiredExpDiffOfLevel(1); }
		}

		public
		uint CharacterExpForCurrentLevel {
			get { return 0; }
		}

		public
		string BattleSkillName {
			get { return character.BattleActiveSkillName; }
		}

        public
        IList<ITraitViewModel> InnateTraitViewModels { get; private set; }
		
        public
        IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }
		
        public
        IList<IResistanceViewModel> ResistanceViewModels { get; private set; }
		
		public
		uint ExpAdded {
			get { return 0; }
		}

		public
		uint MaturityAdded {
			get { return 0; }
		}

		public
		uint MaxLevelAdded {
			get { return 0; }
		}

		public
		bool IsInheritedTraitSlotOpened {
			get { return false; }
		}

		
		/// <summary>
		/// The Former* values stay null until a caller sets them; nothing in this class reads them.
		/// </summary>
		public uint? FormerLife { get; set; }

		public uint? FormerAttack { get; set; }

		public uint? FormerWisdom { get; set; }

		public uint? FormerLuck { get; set; }

		public uint? FormerDefense { get; set; }

		# region Deployed Unit View Model Properties
		public byte? UnitID { get; set; }
		#endregion

        /// <summary>
        /// Replacing the character changes every forwarding getter at once, but the trait and
        /// resistance lists stay as they were passed to the constructor.
        /// </summary>
        public CharacterModel Character
        {
            get { return this.character; }
            set { this.character = value; }
        }
        #endregion

		#region ICharacterStatusViewModel Members

        public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType
        {
            get; private set;
        }
		
		public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
		{
			this.CharacterTypeTapped(characterTypeViewModel);
		}
		#endregion

	}
}
