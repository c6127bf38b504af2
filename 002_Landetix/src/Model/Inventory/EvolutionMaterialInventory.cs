/*
 * Tracks the player's evolution materials as InventoryItemEvolutionMaterial wrappers over the
 * evolution-material DAO, which is looked up in HeapManager under the DAO type's full name. The
 * wrapper list is rebuilt from the DAO at construction, and again from the Items getter whenever
 * the DAO reports IsChanged. Each rebuild first has the DAO drop its empty-count entries.
 * AddEntry, GetByElementID and RemoveEntry edit the list and the DAO together.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using System.Collections.Generic;

    public class EvolutionMaterialInventory : IInventory
    {
        private UserEvolutionMaterialInventoryData userData;
        private List<IInventoryItem> items = new List<IInventoryItem>();

        public EvolutionMaterialInventory()
        {
            // The heap key is the type's full name,
            // Landetix.Dao.PlayerData.UserEvolutionMaterialInventoryData.
            string key = typeof(UserEvolutionMaterialInventoryData).ToString();
            this.userData = HeapManager.Get(key) as UserEvolutionMaterialInventoryData;
            this.UpdateList();
        }

        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            // Adds to the stack for this element ID, first inserting a zero-count DAO entry and a
            // wrapper when none exists. If Increase refuses the amount, the returned item keeps
            // its old count.
            IInventoryItem item = this.Items.Find(n => n.ItemData.ElementID == elementID);
            if (item == null)
            {
                UserEvolutionMaterialInventoryDataEntry dao = new UserEvolutionMaterialInventoryDataEntry(elementID, 0);
                this.userData.InsertEntry(dao);
                item = new InventoryItemEvolutionMaterial(dao);
                this.items.Add(item);
            }
            item.Increase(count);
            return new List<IInventoryItem> { item };
        }

        public InventoryItemEvolutionMaterial GetByElementID(uint elementID)
        {
            // This lookup never returns null. A missing element gets a new zero-count DAO entry
            // and wrapper, and both stay in the inventory.
            IInventoryItem item = this.Items.Find(tmp => tmp.ItemData.ElementID == elementID);
            if (item == null)
            {
                UserEvolutionMaterialInventoryDataEntry dao = new UserEvolutionMaterialInventoryDataEntry(elementID, 0);
                this.userData.InsertEntry(dao);
                item = new InventoryItemEvolutionMaterial(dao);
                this.items.Add(item);
            }
            return (InventoryItemEvolutionMaterial) item;
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            IInventoryItem item = this.Items.Find(n => n.InstanceID == instanceID);
            if (item != null)
            {
                this.Items.Remove(item);
                this.userData.RemoveMatchedEntries<UserEvolutionMaterialInventoryDataEntry>(n => n.ID == instanceID);
            }
            return item;
        }

        private void UpdateList()
        {
            // The DAO is pruned through RemoveEmptyCountEntry before the list is rebuilt from its
            // remaining entries.
            this.userData.RemoveEmptyCountEntry();
            this.items.Clear();
            this.userData.ForEachEntry<UserEvolutionMaterialInventoryDataEntry>(delegate (UserEvolutionMaterialInventoryDataEntry e) {
                this.items.Add(new InventoryItemEvolutionMaterial(e));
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
                // Reads the list as it was last built, without the IsChanged refresh that Items
                // performs.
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
