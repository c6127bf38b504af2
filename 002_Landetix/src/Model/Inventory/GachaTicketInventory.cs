/*
 * Holds exactly one gacha ticket item for the InventoryItemType given at construction. That item
 * is backed by the first consumption DAO entry whose element ID matches the type's. UpdateList
 * builds that single InventoryItemGachaTicket, which creates a zero-count DAO entry when none
 * matches. ItemCount rebuilds on every read so it reflects the DAO, whereas Items returns the list
 * as last built.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.PlayerData;
    using System;
    using System.Collections.Generic;

    public class GachaTicketInventory : IInventory
    {
        private UserConsumptionItemInventoryData userData;
        private List<IInventoryItem> items = new List<IInventoryItem>();
        private InventoryItemType itemType;

        public GachaTicketInventory(InventoryItemType itemType)
        {
            this.itemType = itemType;
            this.userData = InventoryModel.GetDao<UserConsumptionItemInventoryData>();
            if (this.userData == null)
            {
                throw new Exception("Can't intialize AccessoryInventory");
            }
            this.UpdateList();
        }

        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            // The constructor normally fills the list; it is rebuilt here only if empty. The count
            // then goes onto its single ticket item.
            if (this.items.Count == 0)
            {
                this.UpdateList();
            }
            IInventoryItem item = this.items[0];
            item.Increase(count);
            return new List<IInventoryItem> { item };
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            // Tickets are never removed as entries; this returns null and leaves the DAO
            // untouched.
            return null;
        }

        private void UpdateList()
        {
            this.items.Clear();
            // This is null when no entry matches; the ticket wrapper then inserts a new zero-count
            // entry.
            UserConsumptionItemInventoryDataEntry userHeld = this.userData.GetFirstMatchedEntry<UserConsumptionItemInventoryDataEntry>(e => e.ElementID == this.itemType.ElementID);
            this.items.Add(new InventoryItemGachaTicket(this.itemType, userHeld));
        }

        public List<IInventoryItem> Items
        {
            get
            {
                return this.items;
            }
        }

        public uint ItemEntryCount
        {
            get
            {
                return 1;
            }
        }

        public uint ItemCount
        {
            get
            {
                this.UpdateList();
                if (this.items.Count <= 0)
                {
                    return 0;
                }
                return this.items[0].Count;
            }
        }

        public InventoryItemType ItemType
        {
            get
            {
                return this.itemType;
            }
        }
    }
}
