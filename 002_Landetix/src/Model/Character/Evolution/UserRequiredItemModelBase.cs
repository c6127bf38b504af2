using System;

namespace Landetix.Model.Character.Evolution
{
	// Token: 0x0200045E RID: 1118
	public class UserRequiredItemModelBase<T> : IRequiredItem, IUserRequiredItem where T : Landetix.Model.Inventory.IInventoryItem
	{
		// Token: 0x06001409 RID: 5129 RVA: 0x00092D21 File Offset: 0x00090F21
		public UserRequiredItemModelBase(Landetix.Dao.MasterData.RequiredItem requiredItem, T userRequiredItem)
		{
			// The master entry supplies the required count; the inventory item supplies what the
			// user holds.
			this.requiredItem = requiredItem;
			this.userRequiredItem = userRequiredItem;
		}

		// Token: 0x17000481 RID: 1153
		// (get) Token: 0x0600140A RID: 5130 RVA: 0x00092D37 File Offset: 0x00090F37
		public Landetix.Model.Inventory.InventoryItemType InventoryItemType
		{
			get
			{
				return this.userRequiredItem.ItemData.ItemType;
			}
		}

		// Token: 0x17000482 RID: 1154
		// (get) Token: 0x0600140B RID: 5131 RVA: 0x00092D49 File Offset: 0x00090F49
		public uint ID
		{
			get
			{
				return this.requiredItem.ID;
			}
		}

		// Token: 0x17000483 RID: 1155
		// (get) Token: 0x0600140C RID: 5132 RVA: 0x00092D56 File Offset: 0x00090F56
		public uint Num
		{
			get
			{
				return this.requiredItem.Num;
			}
		}

		// Token: 0x17000484 RID: 1156
		// (get) Token: 0x0600140D RID: 5133 RVA: 0x00092D63 File Offset: 0x00090F63
		public uint PosessedNum
		{
			get
			{
				return this.userRequiredItem.Count;
			}
		}

		// Token: 0x17000485 RID: 1157
		// (get) Token: 0x0600140E RID: 5134 RVA: 0x00092D70 File Offset: 0x00090F70
		public uint DisplayPosessedNum
		{
			get
			{
				// Caps the shown count at 999, so 1500 held displays as 999; PosessedNum still
				// reports the real count.
				return (this.userRequiredItem.Count <= UserRequiredItemModelBase<Landetix.Model.Inventory.IInventoryItem>.DISPLAY_MAX_COUNT) ? this.userRequiredItem.Count : UserRequiredItemModelBase<Landetix.Model.Inventory.IInventoryItem>.DISPLAY_MAX_COUNT;
			}
		}

		// Token: 0x17000486 RID: 1158
		// (get) Token: 0x0600140F RID: 5135 RVA: 0x00092D8A File Offset: 0x00090F8A
		public string Name
		{
			get
			{
				return this.userRequiredItem.ItemData.ItemName;
			}
		}

		// Token: 0x17000487 RID: 1159
		// (get) Token: 0x06001410 RID: 5136 RVA: 0x00092D9C File Offset: 0x00090F9C
		public bool HasRequiredNum
		{
			get
			{
				// True when the user holds at least the required count; equal counts are enough.
				return this.Num <= this.PosessedNum;
			}
		}

		// Token: 0x06001411 RID: 5137 RVA: 0x00092DB0 File Offset: 0x00090FB0
		public override string ToString()
		{
			return string.Format("[UserRequiredItemModelBase: InventoryItemType={0}, ID={1}, Num={2}, PosessedNum={3}, Name={4}, HasRequiredNum={5}]", new object[]
			{
				this.InventoryItemType,
				this.ID,
				this.Num,
				this.PosessedNum,
				this.Name,
				this.HasRequiredNum
			});
		}

		/// <summary>
		/// Upper bound for the displayed possessed count only, never for checks.
		/// </summary>
		private const uint DISPLAY_MAX_COUNT = 999u;

		protected T userRequiredItem;

		protected Landetix.Dao.MasterData.RequiredItem requiredItem;
	}
}
