/*
 * Presents one kind of battle-power recovery item as an inventory holding exactly one entry. The
 * constructor needs the user consumption item DAO. UpdateList then wraps the player's entry for
 * this type's ElementID, and the wrapper inserts an entry with count 0 if none exists. Counts are
 * read and changed through that single wrapper, which stores them in the DAO entry.
 */
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
    /// <summary>
    /// BattlePowerRecover Item Inventory
    /// </summary>
    public class BattlePowerRecoverItemInventory : IInventory
    {
        #region fields
        private UserConsumptionItemInventoryData userData;

        // 自身の種別
        private InventoryItemType itemType;

        // 現在持っているアイテム一覧
        private List<IInventoryItem> items = new List<IInventoryItem>();
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="itemType"></param>
        public BattlePowerRecoverItemInventory(InventoryItemType itemType)
        {
            this.itemType = itemType;

            // アイテム情報をロードしておく
            userData = InventoryModel.GetDao<UserConsumptionItemInventoryData>();
            // Without the DAO no entry can be looked up, so construction stops with an exception.
            if (userData == null)
                throw new Exception("Can't intialize AccessoryInventory");

            UpdateList();
        }

        /// <summary>
        /// Inventoryの種別を返す
        /// </summary>
        public InventoryItemType ItemType
        {
            get { return itemType; }
        }

        // list更新
        private void UpdateList()
        {
            items.Clear();

            // The first entry whose ElementID matches is used. A null result is handled by the
            // wrapper, which creates and inserts an empty entry, so the list always ends up with
            // one item.
            UserConsumptionItemInventoryDataEntry entry = userData.GetFirstMatchedEntry<UserConsumptionItemInventoryDataEntry>(e => e.ElementID == itemType.ElementID);
            items.Add(new InventoryItemBattlePowerRecoverItem(itemType, entry));
        }

        #region IInventory implements
        public List<IInventoryItem> Items
        {
            get
            {
                return items;
            }
        }

        public uint ItemEntryCount
        {
            get
            { 
                // This is fixed at 1 because UpdateList always leaves exactly one item.
                return 1; 
            }
        }

        public uint ItemCount
        {
            // The list is rebuilt on each read so the count reflects the DAO entry as it is now.
            get { UpdateList(); return items.Count > 0 ? items[0].Count : 0; }
        }

        /// <summary>
        /// The count goes to the single item of this inventory's type, whatever elementID is
        /// passed. That item is returned in a one-element list.
        /// </summary>
        public List<IInventoryItem> AddEntry(uint elementID, uint count)
        {
            if (items.Count == 0)
                UpdateList();

            IInventoryItem item = items[0];
            item.Increase(count);

            return new List<IInventoryItem>() { item };
        }

        public IInventoryItem RemoveEntry(uint instanceID)
        {
            // The single entry stays in place, and null is returned for any instance ID.
            return null;
        }
        #endregion

    }
}
