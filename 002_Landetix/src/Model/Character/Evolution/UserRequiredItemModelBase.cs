/*
 * Pairs a master-data requirement, meaning which item and how many, with the user's inventory
 * entry for that item, so one object answers both what is needed and what is owned. ID and Num
 * come from the requirement; the type, name and owned count come from the inventory item.
 */
using System;

namespace Landetix.Model.Character.Evolution
{
	public class UserRequiredItemModelBase<T> : IRequiredItem, IUserRequiredItem where T : Landetix.Model.Inventory.IInventoryItem
	{
		public UserRequiredItemModelBase(Landetix.Dao.MasterData.RequiredItem requiredItem, T userRequiredItem)
		{
			this.requiredItem = requiredItem;
			this.userRequiredItem = userRequiredItem;
		}

		public Landetix.Model.Inventory.InventoryItemType InventoryItemType
		{
			get
			{
				return this.userRequiredItem.ItemData.ItemType;
			}
		}

		public uint ID
		{
			get
			{
				return this.requiredItem.ID;
			}
		}

		public uint Num
		{
			get
			{
				return this.requiredItem.Num;
			}
		}

		public uint PosessedNum
		{
			get
			{
				return this.userRequiredItem.Count;
			}
		}

		public uint DisplayPosessedNum
		{
			get
			{
				// The owned count is capped for display at DISPLAY_MAX_COUNT (999): owning 1200
				// shows 999, while PosessedNum still reports 1200.
				return (this.userRequiredItem.Count <= UserRequiredItemModelBase<Landetix.Model.Inventory.IInventoryItem>.DISPLAY_MAX_COUNT) ? this.userRequiredItem.Count : UserRequiredItemModelBase<Landetix.Model.Inventory.IInventoryItem>.DISPLAY_MAX_COUNT;
			}
		}

		public string Name
		{
			get
			{
				return this.userRequiredItem.ItemData.ItemName;
			}
		}

		public bool HasRequiredNum
		{
			get
			{
				// True once the owned count reaches the need: with a need of 3, owning 3 gives
				// true and owning 2 gives false.
				return this.Num <= this.PosessedNum;
			}
		}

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

		private const uint DISPLAY_MAX_COUNT = 999u;

		protected T userRequiredItem;

		protected Landetix.Dao.MasterData.RequiredItem requiredItem;
	}
}
