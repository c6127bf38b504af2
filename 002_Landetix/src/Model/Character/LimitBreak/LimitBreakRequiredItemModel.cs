using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005BE RID: 1470
	public class LimitBreakRequiredItemModel
	{
		// Token: 0x060019A9 RID: 6569 RVA: 0x000BBB14 File Offset: 0x000B9D14
		public LimitBreakRequiredItemModel(LimitBreakRequiredItemMasterEntry limitBreakRequiredItemMaster)
		{
			this.limitBreakRequiredItemMaster = limitBreakRequiredItemMaster;
			this.userRequiredItem = new List<UserRequiredLimitBreakMaterialItemModel>();
			UserRequiredLimitBreakMaterialItemBuilder userRequiredLimitBreakMaterialItemBuilder = new UserRequiredLimitBreakMaterialItemBuilder();
			foreach (RequiredItem requiredItem in this.limitBreakRequiredItemMaster.RequiredItems)
			{
				// Only limit break materials are allowed; any other item type throws while
				// building.
				if (requiredItem.Type != InventoryItemType.LimitBreakMaterial.TypeID)
				{
					throw new Exception(string.Format("Detect Illigal item {0}!", requiredItem));
				}
				// Each required item is matched to the user's inventory entry at construction
				// time.
				this.userRequiredItem.Add(userRequiredLimitBreakMaterialItemBuilder.BuildByRequiredItem(requiredItem));
			}
		}

		// Token: 0x170005F2 RID: 1522
		// (get) Token: 0x060019AA RID: 6570 RVA: 0x000BBBC8 File Offset: 0x000B9DC8
		public IList<UserRequiredLimitBreakMaterialItemModel> UserRequiredItem
		{
			get
			{
				return this.userRequiredItem;
			}
		}

		// Token: 0x170005F3 RID: 1523
		// (get) Token: 0x060019AB RID: 6571 RVA: 0x000BBBD0 File Offset: 0x000B9DD0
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
