/*
 * A limit break material requirement that can also take its own amount out of the user's stock.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Evolution;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	public class UserRequiredLimitBreakMaterialItemModel : UserRequiredItemModelBase<InventoryItemLimitBreakMaterial>
	{
		public UserRequiredLimitBreakMaterialItemModel(RequiredItem requiredItem, InventoryItemLimitBreakMaterial userItem) : base(requiredItem, userItem)
		{
		}

		public void Consume()
		{
			// Decrease is asked for the full Num, and a false result throws.
			bool isConsumed = this.userRequiredItem.Decrease(this.Num);
			if (!isConsumed)
			{
				throw new Exception("Could not consume item! Maybe the user doesn't have enough items!");
			}
		}
	}
}
