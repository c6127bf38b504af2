/*
 * Wraps one player consumption-item DAO entry as an inventory item, pairing its count with the
 * ConsumptionItemData fetched for the entry's element ID. Count is read and written directly on
 * the DAO entry. When Decrease brings the count to zero, it asks the inventory for this item's
 * type to drop the entry by instance ID.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.PlayerData;
    using System;

    public class InventoryItemConsumptionItem : IInventoryItem
    {
        private const uint INVALID_NUM = 0xffffffff;
        private UserConsumptionItemInventoryDataEntry userHeld;
        private ConsumptionItemData itemData;

        public InventoryItemConsumptionItem(UserConsumptionItemInventoryDataEntry inUserHeld)
        {
            this.userHeld = inUserHeld;
            this.itemData = InventoryDataModel.GetItemData<ConsumptionItemData>(InventoryItemType.ConsumptionItem, inUserHeld.ElementID);
            if (this.userHeld == null)
            {
                Debug.LogWarning("InventoryItemConsumptionItem data hasn't created yet.");
            }
        }

        public bool Decrease(uint num)
        {
            // Asking for more than is held fails with no change. For example, with 3 held,
            // Decrease(5) returns false, while Decrease(3) sets 0 and removes the entry.
            if (this.Count < num)
            {
                return false;
            }
            this.userHeld.Count = this.Count - num;
            if (this.userHeld.Count == 0)
            {
                // The inventory is looked up by this item's type, so the removal happens in
                // whichever inventory owns that type.
                InventoryModel.GetInventory(this.ItemData.ItemType).RemoveEntry(this.InstanceID);
            }
            return true;
        }

        public bool Increase(uint num)
        {
            uint newCount = this.Count + num;
            if (newCount > this.MaxCount)
            {
                return false;
            }
            this.userHeld.Count = newCount;
            return true;
        }

        public IItem ItemData
        {
            get
            {
                return this.itemData;
            }
        }

        public uint InstanceID
        {
            get
            {
                return this.userHeld.ID;
            }
        }

        public uint Count
        {
            get
            {
                return this.userHeld.Count;
            }
        }

        public uint MaxCount
        {
            get
            {
                return 0xffffffff;
            }
        }

        public long LastGotTime
        {
            get
            {
                // Reports the current Unix time on every read, not a stored acquisition time.
                return DateUtil.UnixTime();
            }
        }

        public bool IsNew
        {
            get
            {
                return false;
            }
        }
    }
}
