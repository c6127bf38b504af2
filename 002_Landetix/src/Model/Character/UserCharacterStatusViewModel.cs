/*
 * Presents one user character for a status screen. Most properties read through to the wrapped
 * IUserCharacter on each access, so they follow the current character, while the trait and
 * resistance lists are fixed at construction. The Former stat values and UnitID are plain settable
 * slots for the caller to fill. The added-amount properties are fixed at zero and
 * IsInheritedTraitSlotOpened at false. Taps on a character type view are forwarded to
 * CharacterTypeTapped subscribers.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class UserCharacterStatusViewModel : ICharacterStatusViewModel
	{

		/// <summary>
		/// Backing field for every read-through property; it can be swapped through UserCharacter.
		/// </summary>
		private IUserCharacter userCharacter;

		/// <summary>
		/// Starts with an empty handler, so OnCharacterTypeTapped can invoke it without a null
		/// check even when nothing has subscribed.
		/// </summary>
		public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate {};

		public UserCharacterStatusViewModel(
			IUserCharacter userCharacter,
			IList<ITraitViewModel> innateTraitViewModels,
			IList<ITraitViewModel> inheritedTraitViewModels,
			IList<IResistanceViewModel> resistanceViewModels,
			BaseCharacterCharacterTypeViewType characterTypeViewType = BaseCharacterCharacterTypeViewType.Simple
		)
		{
			this.userCharacter = userCharacter;
			InnateTraitViewModels = innateTraitViewModels;
			InheritedTraitViewModels = inheritedTraitViewModels;
			ResistanceViewModels = resistanceViewModels;
			
			BaseCharacterCharacterTypeViewType = characterTypeViewType;
		}

		/// <summary>
		/// Null means no former value was set; nothing in this class fills these.
		/// </summary>
		public uint? FormerLife { get; set; }
		public uint? FormerAttack { get; set; }
		public uint? FormerWisdom { get; set; }
		public uint? FormerDefense { get; set; }
		public uint? FormerLuck { get; set; }

		public uint CharacterID {
			get { return userCharacter.CharacterID; }
		}

		public uint CharacterAttributeID {
			get { return userCharacter.AttributeID; }
		}

		public uint CharacterBelongingTo {
			get { return userCharacter.BelongingTo; }
		}

		public uint CharacterRarity {
			get { return userCharacter.Rarity; }
		}

		public string CharacterName {
			get { return userCharacter.Name; }
		}

		public string CharacterNickname {
			get { return userCharacter.Nickname; }
		}
	
		public uint CharacterCurrentLevel {
			get { return userCharacter.CharacterLevel; }
		}
		public uint CharacterMaxLevel {
			get { return userCharacter.CharacterMaxLevel; }
		}

		public uint CharacterTypeMaturityMax {
			get { return userCharacter.CurrentCharacterTypeMaturityMax; }
		}

		public uint CharacterTypeMaturity {
			get { return userCharacter.CharacterTypeMaturity; }
		}

		public bool IsCharacterOnMaturePhase {
			get { return userCharacter.IsCharacterOnMaturePhase; }
		}

		public uint CharacterLife {
			get { return userCharacter.Life; }
		}

		public uint CharacterAttack {
			get { return userCharacter.Attack; }
		}

		public uint CharacterWisdom {
			get { return userCharacter.Wisdom; }
		}

		public uint CharacterDefense {
			get { return userCharacter.Defense; }
		}

		public uint CharacterMaxLuck {
			get { return userCharacter.LuckMax; }
		}

		public uint CharacterLuck {
			get { return userCharacter.Luck; }
		}

		public CharacterTypeModel CharacterTypeModel {
			get { return userCharacter.CurrentCharacterTypeModel; }
		}
		
		/// <summary>
		/// Reads through the UserCharacter property, which returns the same object as the field.
		/// </summary>
		public uint CharacterAttackRankID {
			get { return UserCharacter.RankOfAttack.ID; }
		}
		
		public uint CharacterDefenseRankID {
			get { return UserCharacter.RankOfDefense.ID; }
		}
		
		public uint CharacterWisdomRankID {
			get { return UserCharacter.RankOfWisdom.ID; }
		}
		
		public uint CharacterExpDiffForCurrentLevel {
			get { return userCharacter.RequiredCharacterExpDiffOfCurrentLevel; }
		}
		
		public uint CharacterExpForCurrentLevel {
			get { return userCharacter.CharacterExpOfCurrentLevel; }
		}
		
		public string BattleSkillName {
			get { return UserCharacter.BattleActiveSkillName; }
		}

		public IList<ITraitViewModel> InnateTraitViewModels { get; private set; }

		public IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }
		
		public IList<IResistanceViewModel> ResistanceViewModels { get; private set; }

		/// <summary>
		/// Constant zeros: this view model reports no added experience, maturity or max level.
		/// </summary>
		public uint ExpAdded { get { return 0; } }
		public uint MaturityAdded { get { return 0; } }
		public uint MaxLevelAdded { get { return 0; } }

		public bool IsInheritedTraitSlotOpened { get { return false; } } 

		
		public byte? UnitID { get; set; }
		
		/// <summary>
		/// Setting this changes what all read-through properties return, but the trait and
		/// resistance lists passed to the constructor stay as they were.
		/// </summary>
		public IUserCharacter UserCharacter {
			get {
				return userCharacter;
			}
			set {
				userCharacter = value;
			}
		}

		public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

		 
		/// <summary>
		/// Forwards the tapped view model unchanged to every CharacterTypeTapped subscriber.
		/// </summary>
		public void OnCharacterTypeTapped (ICharacterTypeViewModel characterTypeViewModel)
		{
			CharacterTypeTapped(characterTypeViewModel);
		}

	}

}
