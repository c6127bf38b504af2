/*
 * Presents the status of a character that has just evolved, taken from a CharacterModel rather
 * than from an owned character. Level-based stats are all read at level 1, and level progress
 * (current level, maturity, exp and the added amounts) is fixed, so the view shows a fresh
 * character. Luck comes from the constructor, and only life draws on it. Character can be replaced
 * after construction, and every derived property then follows the new model.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class EvolvedCharacterStatusViewModel : ICharacterStatusViewModel
	{
		public EvolvedCharacterStatusViewModel(CharacterModel character, uint luck, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels)
		{
			this.character = character;
			this.CharacterLuck = luck;
			this.InnateTraitViewModels = innateTraitViewModels;
			this.InheritedTraitViewModels = inheritedTraitViewModels;
			this.ResistanceViewModels = resistanceViewModels;
			// The setter is private, so every instance keeps the Simple view type set here.
			this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
		}

		/// <summary>
		/// Starting with an empty delegate lets OnCharacterTypeTapped raise the event without a
		/// null check, even when nobody has subscribed.
		/// </summary>
		public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate(ICharacterTypeViewModel a)
		{
		};

		/// <summary>
		/// None of the Former values is set in this class; each stays null until a caller assigns
		/// it.
		/// </summary>
		public uint? FormerLife { get; set; }

		public uint? FormerAttack { get; set; }

		public uint? FormerWisdom { get; set; }

		public uint? FormerLuck { get; set; }

		public uint? FormerDefense { get; set; }

		public uint CharacterID
		{
			get
			{
				return this.character.CharacterID;
			}
		}

		public uint CharacterAttributeID
		{
			get
			{
				return this.character.AttributeID;
			}
		}

		public uint CharacterBelongingTo
		{
			get
			{
				return this.character.BelongingTo;
			}
		}

		public uint CharacterRarity
		{
			get
			{
				return this.character.Rarity;
			}
		}

		public string CharacterName
		{
			get
			{
				return this.character.Name;
			}
		}

		public string CharacterNickname
		{
			get
			{
				return this.character.Nickname;
			}
		}

		public uint CharacterCurrentLevel
		{
			get
			{
				return 1u;
			}
		}

		public uint CharacterTypeMaturityMax
		{
			get
			{
				return this.Character.CharacterTypeMaturityMax;
			}
		}

		public uint CharacterTypeMaturity
		{
			get
			{
				return 0u;
			}
		}

		public bool IsCharacterOnMaturePhase
		{
			get
			{
				return false;
			}
		}

		public uint CharacterLife
		{
			get
			{
				// Only life includes luck: it is the level-1 life plus the bonus for
				// CharacterLuck, so a base of 500 with a luck bonus of 20 shows 520. Attack,
				// wisdom and defense are the bare level-1 values.
				return this.character.GetLifeOfLevel(1u) + this.character.GetLuckLifeBonusOfLuck(this.CharacterLuck);
			}
		}

		public uint CharacterAttack
		{
			get
			{
				return this.character.GetAtkOfLevel(1u);
			}
		}

		public uint CharacterWisdom
		{
			get
			{
				return this.character.GetWisdomOfLevel(1u);
			}
		}

		public uint CharacterDefense
		{
			get
			{
				return this.character.GetDefenseOfLevel(1u);
			}
		}

		public uint CharacterMaxLuck
		{
			get
			{
				return this.character.LuckMax;
			}
		}

		public uint CharacterLuck { get; private set; }

		public CharacterTypeModel CharacterTypeModel
		{
			get
			{
				return this.character.CharacterTypeModel;
			}
		}

		public uint CharacterAttackRankID
		{
			get
			{
				return this.character.RankOfAttack.ID;
			}
		}

		public uint CharacterDefenseRankID
		{
			get
			{
				return this.character.RankOfDefense.ID;
			}
		}

		public uint CharacterWisdomRankID
		{
			get
			{
				return this.character.RankOfWisdom.ID;
			}
		}

		public uint CharacterMaxLevel
		{
			get
			{
				return this.character.EnhancementLevelMax;
			}
		}

		public uint CharacterExpDiffForCurrentLevel
		{
			get
			{
				// Matches CharacterCurrentLevel being fixed at 1: the exp gap shown is the one for
				// level 1, and progress toward it is fixed at 0.
				return this.character.GetRequiredExpDiffOfLevel(1u);
			}
		}

		public uint CharacterExpForCurrentLevel
		{
			get
			{
				return 0u;
			}
		}

		public string BattleSkillName
		{
			get
			{
				return this.character.BattleActiveSkillName;
			}
		}

		public IList<ITraitViewModel> InnateTraitViewModels { get; private set; }

		public IList<ITraitViewModel> InheritedTraitViewModels { get; private set; }

		public IList<IResistanceViewModel> ResistanceViewModels { get; private set; }

		public uint ExpAdded
		{
			get
			{
				return 0u;
			}
		}

		public uint MaturityAdded
		{
			get
			{
				return 0u;
			}
		}

		public uint MaxLevelAdded
		{
			get
			{
				return 0u;
			}
		}

		public bool IsInheritedTraitSlotOpened
		{
			get
			{
				return false;
			}
		}

		public byte? UnitID { get; set; }

		public CharacterModel Character
		{
			get
			{
				return this.character;
			}
			set
			{
				// Replacing the model changes every derived value at once, while the luck, trait
				// and resistance lists stay as they were passed to the constructor.
				this.character = value;
			}
		}

		public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

		public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
		{
			this.CharacterTypeTapped(characterTypeViewModel);
		}

		private CharacterModel character;
	}
}
