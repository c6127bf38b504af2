/*
 * Works out the next limit break for one character from master data. Assigning BaseCharacter
 * caches the character's max level and the first LimitBreakMaster entry for its character ID. When
 * such an entry exists, it also caches the required-item model for the character's current limit
 * break level. ExpectedMaxLv, RetrieveRequiredItems and ConsumeAllItems all read these cached
 * values.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.HadoopLogs;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakModel
	{
		public LimitBreakModel()
		{
			this.requiredItemBuilder = new LimitBreakRequiredItemBuilder();
			this.limitBreakMaster = DaoFacade.GetDao<LimitBreakMaster>();
		}

		public IUserCharacter BaseCharacter
		{
			get
			{
				return this.baseCharacter;
			}
			set
			{
				// Assigning the same instance again skips the rebuild, so the cached max level,
				// entry and items are kept.
				if (value != this.baseCharacter)
				{
					this.RebuildByCharacter(value);
				}
				this.baseCharacter = value;
			}
		}

		public uint ExpectedMaxLv
		{
			get
			{
				if (this.baseCharacter == null)
				{
					return 0u;
				}
				// Without a master entry the expected max equals the cached max level, so there is
				// nothing to gain. Otherwise the gain is capped by the master limit: a max of 60,
				// a quantity of 5 and a limit of 80 give 65.
				if (this.limitBreakMasterEntry == null || this.requiredItemModel == null)
				{
					return this.characterMaxLevel;
				}
				return Math.Min(this.characterMaxLevel + this.requiredItemModel.LimitBreakLevelQuantity, this.limitBreakMasterEntry.LimitBreakMaxLevel);
			}
		}

		public bool ConsumeAllItems()
		{
			if (this.requiredItemModel != null)
			{
				foreach (UserRequiredLimitBreakMaterialItemModel userRequiredLimitBreakMaterialItemModel in this.requiredItemModel.UserRequiredItem)
				{
					// Items are consumed and logged one at a time in list order; if Consume
					// throws, the items before it have already been decreased and logged.
					userRequiredLimitBreakMaterialItemModel.Consume();
					UseItemLog useItemLog = new UseItemLog(userRequiredLimitBreakMaterialItemModel.InventoryItemType.TypeID, userRequiredLimitBreakMaterialItemModel.ID, UseItemLog.UsePurposeType.OBJ_LIMIT_BREAK, userRequiredLimitBreakMaterialItemModel.Num, 0u, 0, 0, userRequiredLimitBreakMaterialItemModel.Name, string.Empty, string.Empty, 0u, 0);
					useItemLog.Send();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills the list with the items the base character's next limit break needs; it is left
		/// empty when there is no break to make.
		/// </summary>
		public void RetrieveRequiredItems(IList<IUserRequiredItem> userRequiredItems)
		{
			// Clears the caller's list in place, so the facade keeps the same list object.
			userRequiredItems.Clear();
			if (this.requiredItemModel != null)
			{
				foreach (UserRequiredLimitBreakMaterialItemModel requiredItem in this.requiredItemModel.UserRequiredItem)
				{
					userRequiredItems.Add(requiredItem);
				}
			}
		}

		private void RebuildByCharacter(IUserCharacter newCharacter)
		{
			if (newCharacter == null)
			{
				this.limitBreakMasterEntry = null;
				this.characterMaxLevel = 0u;
			}
			else
			{
				this.characterMaxLevel = newCharacter.CharacterMaxLevel;
				IList<LimitBreakMasterEntry> masterEntries = this.limitBreakMaster.FindByFromCharacterID(newCharacter.CharacterID);
				if (masterEntries != null && masterEntries.Count > 0)
				{
					this.limitBreakMasterEntry = masterEntries[0];
				}
				else
				{
					this.limitBreakMasterEntry = null;
				}
			}
			if (this.limitBreakMasterEntry != null)
			{
				// The builder throws KeyNotFoundException when the group or the level row is
				// missing, and the setter then throws before storing the character.
				this.requiredItemModel = this.requiredItemBuilder.BuildByGroupIDAndLimitBreakLevel(this.limitBreakMasterEntry.RequiredItemGroupID, newCharacter.CharacterLimitBreakLevel);
			}
			else
			{
				this.requiredItemModel = null;
			}
		}

		private readonly LimitBreakRequiredItemBuilder requiredItemBuilder;

		private readonly LimitBreakMaster limitBreakMaster;

		private IUserCharacter baseCharacter;

		private LimitBreakRequiredItemModel requiredItemModel;

		private LimitBreakMasterEntry limitBreakMasterEntry;

		private uint characterMaxLevel;
	}
}
