/*
 * Keeps the player's trait books as inventory items built from the UserTraitBookInventoryData
 * object that HeapManager holds under its type name, and rebuilds the list whenever that data
 * reports a change. Lookup and add by ElementID create a zero-count entry in both the data and the
 * list when the book isn't held yet. Removal drops an entry from both.
 */
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
	using System.Collections.Generic;
	
	public class TraitBookInventory : IInventory
	{
		private UserTraitBookInventoryData userData = null;

		List<IInventoryItem> items  = new List<IInventoryItem>();

		public TraitBookInventory()
		{
			var key = typeof(UserTraitBookInventoryData).ToString();
			userData = HeapManager.Get(key) as UserTraitBookInventoryData;
			UpdateList();
		}

		/// <summary>
		/// Drops empty entries and rebuilds items.
		/// </summary>
		private void UpdateList()
		{
			userData.RemoveEmptyCountEntry();
			items.Clear();
			userData.ForEachEntry<UserTraitBookInventoryDataEntry>((e) => { this.items.Add (new InventoryItemTraitBook( e )); });
		}

		public List<IInventoryItem> Items
		{
			get
			{
				if (userData.IsChanged)
				{
					UpdateList();
				}
				return items;
			}
		}

		public InventoryItemTraitBook GetByElementID(uint elementID)
		{
			// Reading Items first refreshes the list when the data has changed, so the search sees
			// current entries.
			var dhi = Items.Find((item) => { return item.ItemData.ElementID == elementID; });
			if (null == dhi)
			{
				UserTraitBookInventoryDataEntry dataEntry =  new UserTraitBookInventoryDataEntry(elementID, 0);
				userData.InsertEntry(dataEntry);
				dhi = new InventoryItemTraitBook(dataEntry);
				items.Add (dhi);
			}
			return dhi as InventoryItemTraitBook;
		}

		public uint ItemEntryCount
		{
			get{ return (uint)items.Count; }
		}
		
		public uint ItemCount
		{
			get
			{
				uint total = 0;
				foreach (var item in Items)
				{
					total += item.Count;
				}
				return total;
			}
		}

		public List<IInventoryItem> AddEntry(uint elementID, uint count)
		{
			var dhi = Items.Find( (n) => { return n.ItemData.ElementID == elementID; } );
			if (null == dhi)
			{
				UserTraitBookInventoryDataEntry dataEntry =  new UserTraitBookInventoryDataEntry(elementID, 0);
				userData.InsertEntry(dataEntry);
				dhi = new InventoryItemTraitBook(dataEntry);
				items.Add (dhi);
			}
			// Increase only writes the stored count, so adding 0 to a new book leaves a zero-count
			// entry in place.
			dhi.Increase(count);
			return new List<IInventoryItem> { dhi };
		}

		public IInventoryItem RemoveEntry(uint instanceID)
		{
			var dhi = Items.Find( (n) => { return n.InstanceID == instanceID; } );
			if (null != dhi)
			{
				// Returns null when no held item has that instance ID, and in that case nothing is
				// removed.
				Items.Remove(dhi);
				userData.RemoveByInstanceID(instanceID);
			}
			return dhi;
		}
	}
}
