/*
 * Keeps a list of InventoryItemLimitBreakMaterial wrappers over the entries of
 * UserLimitBreakMaterialInventoryData, which is fetched from HeapManager by its type name.
 * Whenever that data reports IsChanged on a read of Items, zero-count entries are purged and the
 * list is rebuilt. AddEntry and GetByElementID create a zero-count entry for an unseen element ID
 * and insert it into both the player data and the list; AddEntry then raises it by the requested
 * count.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class LimitBreakMaterialInventory : IInventory
    {
        private UserLimitBreakMaterialInventoryData userData;
        private List<IInventoryItem> items = new List<IInventoryItem>();

        public LimitBreakMaterialInventory()
        {
            string key = typeof(UserLimitBreakMaterialInventoryData).ToString();
            userData = HeapManager.Get(key) as UserLimitBreakMaterialInventoryData;
            this.UpdateList();
        }

        private void UpdateList()
        {
            userData.RemoveEmptyCountEntry();

            items.Clear();
            userData.ForEachEntry((UserLimitBreakMaterialInventoryDataEntry e) => { items.Add(new InventoryItemLimitBreakMaterial(e)); });
        }

        public List<IInventoryItem> Items
        {
            get
            {
                if (userData.IsChanged)
                    this.UpdateList();
                return items;
            }
        }

        public InventoryItemLimitBreakMaterial GetByElementID(uint elementID)
        {
            // Unlike a plain lookup, this adds a zero-count stack when none exists, so callers
            // always get an item back.
            IInventoryItem data = Items.Find((IInventoryItem item) => { return item.ItemData.ElementID == elementID; });

            if (data == null){
                UserLimitBreakMaterialInventoryDataEntry newEntry =
                    new UserLimitBreakMaterialInventoryDataEntry(elementID, 0);
                userData.InsertEntry(newEntry);
                data = new InventoryItemLimitBreakMaterial(newEntry);
                items.Add(data);
            }

            return (InventoryItemLimitBreakMaterial)data;
        }

        // Interface member.
        #region 
        public uint ItemEntryCount { get { return (uint)items.Count; } }   //  all entries count.
        /// <summary>
        /// Summed from the current stacks on each read.
        /// </summary>
        public uint ItemCount { get{ uint total = 0; foreach (IInventoryItem item in Items) total += item.Count; return total; } }  //  all items count.

        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            IInventoryItem item = Items.Find((IInventoryItem n) => { return n.ItemData.ElementID == elementID; });

            if (item == null)
            {
                UserLimitBreakMaterialInventoryDataEntry newEntry =
                    new UserLimitBreakMaterialInventoryDataEntry(elementID, 0);
                userData.InsertEntry(newEntry);
                item = new InventoryItemLimitBreakMaterial(newEntry);
                items.Add(item);
            }

            // If Increase refuses a total above 65535, the stack keeps its old count and is still
            // returned in the list.
            item.Increase(count);
            return new List<IInventoryItem>() { item };
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            IInventoryItem item = Items.Find((IInventoryItem n) => { return n.InstanceID == instanceID; });
            if (item != null)
            {
                // Items returns the same list object as the field. This removes the wrapper from
                // the cache before its entry is dropped from the player data.
                Items.Remove(item);
                userData.RemoveMatchedEntries((UserLimitBreakMaterialInventoryDataEntry n) => { return n.ID == instanceID; });
            }
            return item;
        }
        #endregion

    }   //  class LimitBreakMaterialInventory : IInventory
}
