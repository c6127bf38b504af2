/*
 * Turns one limit break requirement row into per-item models that pair each required item with the
 * user's stock, and exposes how many levels the break adds.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakRequiredItemModel
	{
		public LimitBreakRequiredItemModel(LimitBreakRequiredItemMasterEntry limitBreakRequiredItemMaster)
		{
			this.limitBreakRequiredItemMaster = limitBreakRequiredItemMaster;
			this.userRequiredItem = new List<UserRequiredLimitBreakMaterialItemModel>();
			UserRequiredLimitBreakMaterialItemBuilder userRequiredLimitBreakMaterialItemBuilder = new UserRequiredLimitBreakMaterialItemBuilder();
			foreach (RequiredItem requiredItem in this.limitBreakRequiredItemMaster.RequiredItems)
			{
				// Every required item must be a limit break material; any other type throws, so
				// the whole model fails rather than skipping that item.
				if (requiredItem.Type != InventoryItemType.LimitBreakMaterial.TypeID)
				{
					throw new Exception(string.Format("Detect Illigal item {0}!", requiredItem));
				}
				// The list keeps the order of the master's RequiredItems.
				this.userRequiredItem.Add(userRequiredLimitBreakMaterialItemBuilder.BuildByRequiredItem(requiredItem));
			}
		}

		public IList<UserRequiredLimitBreakMaterialItemModel> UserRequiredItem
		{
			get
			{
				return this.userRequiredItem;
			}
		}

		public uint LimitBreakLevelQuantity
		{
			get
			{
				return this.limitBreakRequiredItemMaster.LimitBreakLevelQuantity;
			}
		}

		private readonly LimitBreakRequiredItemMasterEntry limitBreakRequiredItemMaster;

		private readonly IList<UserRequiredLimitBreakMaterialItemModel> userRequiredItem;
	}
}
