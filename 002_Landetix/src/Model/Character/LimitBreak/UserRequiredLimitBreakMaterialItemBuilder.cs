using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005C4 RID: 1476
	public class UserRequiredLimitBreakMaterialItemBuilder
	{
		// Token: 0x060019C1 RID: 6593 RVA: 0x000BBE6F File Offset: 0x000BA06F
		public UserRequiredLimitBreakMaterialItemBuilder()
		{
			// The inventory is fetched once and reused for every item this builder builds.
			this.limitBreakMaterialInventory = InventoryModel.GetInventory<LimitBreakMaterialInventory>();
		}

		// Token: 0x060019C2 RID: 6594 RVA: 0x000BBE88 File Offset: 0x000BA088
		public UserRequiredLimitBreakMaterialItemModel BuildByRequiredItem(RequiredItem requiredItem)
		{
			// Looks up the user's item by the required item's ID.
			InventoryItemLimitBreakMaterial userItem = this.limitBreakMaterialInventory.GetByElementID(requiredItem.ID);
			return new UserRequiredLimitBreakMaterialItemModel(requiredItem, userItem);
		}

		private LimitBreakMaterialInventory limitBreakMaterialInventory;
	}
}
