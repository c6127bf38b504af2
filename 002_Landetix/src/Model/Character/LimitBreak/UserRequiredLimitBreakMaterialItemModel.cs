using System;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Evolution;
using Landetix.Model.Inventory;

namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005BD RID: 1469
	public class UserRequiredLimitBreakMaterialItemModel : UserRequiredItemModelBase<InventoryItemLimitBreakMaterial>
	{
		// Token: 0x060019A5 RID: 6565 RVA: 0x000BBAE1 File Offset: 0x000B9CE1
		public UserRequiredLimitBreakMaterialItemModel(RequiredItem requiredItem, InventoryItemLimitBreakMaterial userItem) : base(requiredItem, userItem)
		{
		}

		// Token: 0x060019A6 RID: 6566 RVA: 0x000BBAEC File Offset: 0x000B9CEC
		public void Consume()
		{
			// Removes exactly the required count; a false result means the decrease did not
			// happen.
			bool isConsumed = this.userRequiredItem.Decrease(this.Num);
			if (!isConsumed)
			{
				throw new Exception("Could not consume item! Maybe the user doesn't have enough items!");
			}
		}
	}
}
