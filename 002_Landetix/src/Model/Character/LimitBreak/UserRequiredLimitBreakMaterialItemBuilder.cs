/*
 * Builds a requirement-plus-stock model for a limit break material. The limit break material
 * inventory is fetched once per builder, and each required item is looked up in it by ID.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	public class UserRequiredLimitBreakMaterialItemBuilder
	{
		public UserRequiredLimitBreakMaterialItemBuilder()
		{
			this.limitBreakMaterialInventory = InventoryModel.GetInventory<LimitBreakMaterialInventory>();
		}

		public UserRequiredLimitBreakMaterialItemModel BuildByRequiredItem(RequiredItem requiredItem)
		{
			InventoryItemLimitBreakMaterial userItem = this.limitBreakMaterialInventory.GetByElementID(requiredItem.ID);
			return new UserRequiredLimitBreakMaterialItemModel(requiredItem, userItem);
		}

		private LimitBreakMaterialInventory limitBreakMaterialInventory;
	}
}
