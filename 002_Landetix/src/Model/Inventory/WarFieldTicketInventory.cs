/*
 * Presents war-field tickets as an inventory that holds exactly one item, built from the first
 * stored consumption entry whose ElementID matches the WarFieldTicket type. UpdateList replaces
 * that item with a new wrapper, and the wrapper inserts a zero-count stored entry when none
 * matches. Adding raises the single item's count; removal is not supported and returns null.
 */
using System;
using System.Collections.Generic;

using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Dao.PlayerData; 

namespace Landetix.Model.Inventory {
	public class WarFieldTicketInventory : IInventory {

		private UserConsumptionItemInventoryData userData;
		private InventoryItemType itemType;
		private List<IInventoryItem> items = new List<IInventoryItem>();

		public WarFieldTicketInventory() {
		    itemType = InventoryItemType.WarFieldTicket;
			userData = InventoryModel.GetDao<UserConsumptionItemInventoryData>();
            // A missing store throws here rather than failing on later reads.
            if (userData==null) {
                throw new Exception("Can't intialize AccessoryInventory");
            }
            UpdateList();
		}

		public InventoryItemType ItemType {
			get {
				return itemType;
	        }
		}

	    private void UpdateList() {
            items.Clear();
            var wft = userData.GetFirstMatchedEntry<UserConsumptionItemInventoryDataEntry>(e => e.ElementID==itemType.ElementID);
            items.Add(new InventoryItemWarFieldTicket(itemType, wft));
		}

		public List<IInventoryItem> Items {
			get{ return items; }
		}

		public uint ItemEntryCount {
			get{ return 1; }
		}

		public uint ItemCount {
			get{
                // Refreshes first, so each read builds a new wrapper over the stored entry.
                UpdateList();

                return (items.Count>0) ? items[0].Count : 0;
            }
		}

		public List<IInventoryItem> AddEntry(uint elementID, uint count) {

            // elementID is not used; the count always goes to the single ticket item.
            if (items.Count==0) {
                UpdateList();
            }
            var wft = items[0];

            wft.Increase(count);

            return new List<IInventoryItem>() {wft};
        }

		public IInventoryItem RemoveEntry(uint instanceID) {
            // not supported;
            return null;
        }
	}
}
