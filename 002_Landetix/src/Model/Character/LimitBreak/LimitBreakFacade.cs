/*
 * Drives one limit break for one owned character. Setting the base character loads it through a
 * UserCharacterBuilder and hands it to the LimitBreakModel, which looks up the next break; that
 * break's material list is then copied into userRequiredItem. IsAbleToLimitBreak gates Exec, which
 * raises the max level, consumes the materials, sends a log and fills a LimitBreakResult. Reset
 * then clears the state so the facade can take another character.
 */
using System;
using System.Collections.Generic;
using Landetix.HadoopLogs;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakFacade
	{
		public LimitBreakFacade()
		{
			// The model must exist before Reset runs, because Reset assigns BaseCharacter and that
			// setter calls into the model.
			this.limitBreakModel = new LimitBreakModel();
			this.Reset();
		}

		public UserCharacterModel BaseCharacter
		{
			get
			{
				return this.baseCharacter;
			}
			private set
			{
				// Order matters: the model rebuilds its required items first, and only then are
				// those items copied into the current list.
				this.limitBreakModel.BaseCharacter = value;
				this.limitBreakModel.RetrieveRequiredItems(this.userRequiredItem);
				this.baseCharacter = value;
			}
		}

		public bool HasBaseCharacter
		{
			get
			{
				return this.BaseCharacter != null;
			}
		}

		public IList<IUserRequiredItem> UserRequiredItem
		{
			get
			{
				return this.userRequiredItem;
			}
			private set
			{
				this.userRequiredItem = value;
			}
		}

		public bool HasRequiredMaterials
		{
			get
			{
				foreach (IUserRequiredItem userRequiredItem in this.UserRequiredItem)
				{
					if (!userRequiredItem.HasRequiredNum)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool IsAbleToLimitBreak
		{
			get
			{
				// The level check rules out a break that raises nothing. With a current max of 60,
				// a gain of 5 and a master cap of 80, the expected max is 65 and the break is
				// allowed. At a max of 80, min(85, 80) is 80, so it is not.
				return this.HasBaseCharacter && this.BaseCharacter.IsLimitBreakable && this.HasRequiredMaterials && this.BaseCharacter.CharacterMaxLevel != this.limitBreakModel.ExpectedMaxLv;
			}
		}

		public uint NextMaxLv
		{
			get
			{
				return this.limitBreakModel.ExpectedMaxLv;
			}
		}

		public UserCharacterModel SetBaseCharacter(uint id)
		{
			if (this.BaseCharacter != null)
			{
				this.userCharacterBuilder.Remove(this.BaseCharacter);
			}
			this.BaseCharacter = this.userCharacterBuilder.BuildByID(id);
			return this.BaseCharacter;
		}

		public void UnsetBaseCharacter()
		{
			if (this.BaseCharacter != null)
			{
				this.userCharacterBuilder.Remove(this.BaseCharacter);
			}
			this.BaseCharacter = null;
		}

		/// <summary>
		/// Raises the base character's max level to NextMaxLv, uses up the materials and logs the
		/// break; the facade is then empty again, ready for the next one.
		/// </summary>
		public LimitBreakResult Exec()
		{
			if (!this.IsAbleToLimitBreak)
			{
				throw new Exception("The base character can't be limit broken!");
			}
			LimitBreakResult result = new LimitBreakResult();
			// The material list is captured before ConsumeMaterials uses the materials up.
			result.MaterialItems = new List<IRequiredItem>(this.UserRequiredItem);
			result.CharacterID = this.BaseCharacter.CharacterID;
			result.CharacterInstanceID = this.BaseCharacter.InstanceID;
			result.BeforeCharacterMaxLevel = this.BaseCharacter.CharacterMaxLevel;
			// The IDs are gathered here for the log, before Reset replaces the list.
			IList<uint> materialItemIDs = this.GetMaterialItemIDs();

			this.BaseCharacter.CharacterMaxLevel = this.NextMaxLv;
			this.ConsumeMaterials();

			result.AfterCharacterMaxLevel = this.BaseCharacter.CharacterMaxLevel;
			result.CharacterLevel = this.BaseCharacter.CharacterLevel;
			result.CharacterLife = this.BaseCharacter.Life;
			result.CharacterAttack = this.BaseCharacter.Attack;
			result.CharacterDefense = this.BaseCharacter.Defense;
			result.CharacterWisdom = this.BaseCharacter.Wisdom;
			result.ActiveSkillName = this.BaseCharacter.BattleActiveSkillName;
			new LimitBreakLog(result.CharacterID, this.BaseCharacter.Rarity, this.BaseCharacter.CharacterLimitBreakLevel, materialItemIDs).Send();

			this.Reset();
			return result;
		}

		private void Reset()
		{
			this.userCharacterBuilder = new UserCharacterBuilder();
			// The new list is assigned before BaseCharacter is cleared, so the setter's
			// RetrieveRequiredItems clears this fresh list.
			this.userRequiredItem = new List<IUserRequiredItem>();
			this.BaseCharacter = null;
		}

		private void ConsumeMaterials()
		{
			if (this.limitBreakModel != null)
			{
				this.limitBreakModel.ConsumeAllItems();
			}
		}

		private IList<uint> GetMaterialItemIDs()
		{
			IList<uint> materialItemIDs = new List<uint>();
			if (this.userRequiredItem != null)
			{
				// The entries come from LimitBreakModel.RetrieveRequiredItems, which adds only
				// UserRequiredLimitBreakMaterialItemModel objects, so the cast matches them.
				foreach (UserRequiredLimitBreakMaterialItemModel userRequiredLimitBreakMaterialItemModel in this.userRequiredItem)
				{
					materialItemIDs.Add(userRequiredLimitBreakMaterialItemModel.ID);
				}
			}
			return materialItemIDs;
		}

		private UserCharacterModel baseCharacter;

		private UserCharacterBuilder userCharacterBuilder;

		private IList<IUserRequiredItem> userRequiredItem;

		private readonly LimitBreakModel limitBreakModel;
	}
}
