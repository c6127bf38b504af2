/*
 * Wraps one held trait book, pairing the player's stored entry with the master item data for its
 * ElementID, and adjusts the stored count directly. Decrease removes the entry from the inventory
 * of its item type once the count reaches zero. Neither method raises an inventory event.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Inventory
{
	public class InventoryItemTraitBook : IInventoryItem
	{
		private UserTraitBookInventoryDataEntry userHeld = null;
		private TraitBookItemData itemData = null;
		
		public InventoryItemTraitBook(UserTraitBookInventoryDataEntry inUserHeld)
		{			
			userHeld = inUserHeld;
			itemData = InventoryDataModel.GetItemData<TraitBookItemData>(InventoryItemType.TraitBook, inUserHeld.ElementID);
			if(null == userHeld || null == itemData)
				throw new System.Exception("Can't initialize InventoryItemTraitBook.");
		}

		public IItem ItemData
		{
			get { return itemData; }
		}

		public uint InstanceID
		{
			get { return userHeld.ID; }
		}

		public uint Count
		{
			get { return (uint)userHeld.Count; }
		}

		public uint MaxCount
		{
			get { return uint.MaxValue; }
		}

		public long LastGotTime
		{
			get { return DateUtil.UnixTime(); }
		}

		public bool IsNew
		{
			get { return false; }
		}

		public bool Increase(uint num)
		{
			uint count = Count + num;
			if (MaxCount < count)
				return false;
			
			userHeld.Count = (int)count;

			return true;
		}

		public bool Decrease(uint num)
		{
			// Returns false and changes nothing when num exceeds the held count, e.g. Count 2 with
			// Decrease(3).
			if(Count < num)
				return false;
			
			userHeld.Count -= (int)num;
			if (0 == userHeld.Count)
			{
				IInventory invenroty = InventoryModel.GetInventory(ItemData.ItemType);
				invenroty.RemoveEntry(InstanceID);				
			}
			return true;
		}
	}
}
