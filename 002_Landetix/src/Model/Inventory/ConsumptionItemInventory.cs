/*
 * Keeps the player's consumption-item stacks as a list of InventoryItemConsumptionItem wrappers
 * over the entries of the user consumption DAO. The list is built from the DAO at construction.
 * The Items getter rebuilds it whenever the DAO reports IsChanged, so reads through Items see
 * current data. AddEntry and RemoveEntry change the wrapper list and the DAO in the same call,
 * which keeps the two matched.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.PlayerData;
    using System;
    using System.Collections.Generic;

    public class ConsumptionItemInventory : IInventory
    {
        private UserConsumptionItemInventoryData userData;
        private List<IInventoryItem> items = new List<IInventoryItem>();

        public ConsumptionItemInventory()
        {
            // If the DAO is missing, construction fails with an exception rather than leaving an
            // inventory with no backing data.
            this.userData = InventoryModel.GetDao<UserConsumptionItemInventoryData>();
            if (this.userData == null)
            {
                throw new Exception("Can't intialize AccessoryInventory");
            }
            this.UpdateList();
        }

        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            // Stacks by element ID. An existing wrapper gets the added count. Otherwise a
            // zero-count DAO entry is inserted and wrapped, so Increase below brings it to exactly
            // count.
            IInventoryItem item = this.Items.Find(n => n.ItemData.ElementID == elementID);
            if (item == null)
            {
                UserConsumptionItemInventoryDataEntry dao = new UserConsumptionItemInventoryDataEntry(elementID, 0);
                this.userData.InsertEntry(dao);
                item = new InventoryItemConsumptionItem(dao);
                this.items.Add(item);
            }
            item.Increase(count);
            return new List<IInventoryItem> { item };
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            IInventoryItem item = this.Items.Find(n => n.InstanceID == instanceID);
            if (item != null)
            {
                // Removes the item from the wrapper list, then removes every DAO entry with that
                // ID. An unknown ID changes nothing and returns null.
                this.Items.Remove(item);
                this.userData.RemoveMatchedEntries<UserConsumptionItemInventoryDataEntry>(n => n.ID == instanceID);
            }
            return item;
        }

        private void UpdateList()
        {
            // Rebuilds the wrapper list; ItemCount sums the stacks itself on each read.
            this.items.Clear();
            this.userData.ForEachEntry<UserConsumptionItemInventoryDataEntry>(delegate (UserConsumptionItemInventoryDataEntry e) {
                this.items.Add(new InventoryItemConsumptionItem(e));
            });
        }

        public List<IInventoryItem> Items
        {
            get
            {
                if (this.userData.IsChanged)
                {
                    this.UpdateList();
                }
                return this.items;
            }
        }

        public uint ItemEntryCount
        {
            get
            {
                // Counts the list as it was last built; unlike Items, it does not check IsChanged.
                return (uint) this.items.Count;
            }
        }

        public uint ItemCount
        {
            get
            {
                uint total = 0;
                foreach (IInventoryItem item in this.Items)
                {
                    total += item.Count;
                }
                return total;
            }
        }
    }
}
