/*
 * Shows an owned character's status as it would be after a limit break. Every value is read live
 * from the character except the max level, which is the maxLv given to the constructor, and
 * MaxLevelAdded is the difference between the two. Exp and maturity gains are fixed at zero, and
 * no inherited trait slot is shown as opened.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class LimitBrokenCharacterStatusViewModel : ICharacterStatusViewModel
	{
		public LimitBrokenCharacterStatusViewModel(IUserCharacter character, uint maxLv, IList<ITraitViewModel> innateTraitViewModels, IList<ITraitViewModel> inheritedTraitViewModels, IList<IResistanceViewModel> resistanceViewModels)
		{
			// The new max level may not be below the current one; an equal value is allowed and
			// gives a MaxLevelAdded of 0.
			if (maxLv < character.CharacterMaxLevel)
			{
				throw new Exception(string.Format("maxLv {0} is MUST BE equal or more than the currenct MaxLevel {1}", maxLv, character.CharacterMaxLevel));
			}
			this.character = character;
			this.afterMaxLv = maxLv;
			this.InnateTraitViewModels = innateTraitViewModels;
			this.InheritedTraitViewModels = inheritedTraitViewModels;
			this.ResistanceViewModels = resistanceViewModels;
			this.BaseCharacterCharacterTypeViewType = BaseCharacterCharacterTypeViewType.Simple;
		}

		/// <summary>
		/// The empty starting delegate lets OnCharacterTypeTapped raise the event even with no
		/// subscribers.
		/// </summary>
		public event Action<ICharacterTypeViewModel> CharacterTypeTapped = delegate(ICharacterTypeViewModel a)
		{
		};

		/// <summary>
		/// The Former values stay null until a caller sets them.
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
				return this.character.CharacterLevel;
			}
		}

		public uint CharacterTypeMaturityMax
		{
			get
			{
				return this.character.CurrentCharacterTypeMaturityMax;
			}
		}

		public uint CharacterTypeMaturity
		{
			get
			{
				return this.character.CharacterTypeMaturity;
			}
		}

		public bool IsCharacterOnMaturePhase
		{
			get
			{
				return this.character.IsCharacterOnMaturePhase;
			}
		}

		public uint CharacterLife
		{
			get
			{
				return this.character.Life;
			}
		}

		public uint CharacterAttack
		{
			get
			{
				return this.character.Attack;
			}
		}

		public uint CharacterWisdom
		{
			get
			{
				return this.character.Wisdom;
			}
		}

		public uint CharacterDefense
		{
			get
			{
				return this.character.Defense;
			}
		}

		public uint CharacterMaxLuck
		{
			get
			{
				return this.character.LuckMax;
			}
		}

		public uint CharacterLuck
		{
			get
			{
				return this.character.Luck;
			}
		}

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
				return this.afterMaxLv;
			}
		}

		public uint CharacterExpDiffForCurrentLevel
		{
			get
			{
				// At the level cap there is no next level to reach, so the gap is 0; below the
				// cap, the gap comes from the character model for the current level.
				if (this.character.CharacterLevel < this.character.CharacterLevelModel.MaxLevel)
				{
					return this.character.CharacterModel.GetRequiredExpDiffOfLevel(this.character.CharacterLevel);
				}
				return 0u;
			}
		}

		public uint CharacterExpForCurrentLevel
		{
			get
			{
				return this.character.CharacterExpOfCurrentLevel;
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
				// Reads the character's max level now, not at construction: with 65 given and a
				// current max of 60, this shows 5. The constructor check only compared maxLv with
				// the max level it saw then.
				return this.afterMaxLv - this.character.CharacterMaxLevel;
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
				// Returns the character's underlying CharacterModel, and there is no setter to
				// replace it.
				return this.character.CharacterModel;
			}
		}

		/// <summary>
		/// The setter is private, so every instance keeps the Simple value set in the constructor.
		/// </summary>
		public BaseCharacterCharacterTypeViewType BaseCharacterCharacterTypeViewType { get; private set; }

		public void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
		{
			this.CharacterTypeTapped(characterTypeViewModel);
		}

		private IUserCharacter character;

		private uint afterMaxLv;
	}
}
