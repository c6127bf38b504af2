/*
 * Wraps one player-held stack of limit break material, a UserLimitBreakMaterialInventoryDataEntry,
 * as an inventory item that can also be sold. Increase, Decrease and Sell edit the entry's Count
 * directly. When a decrease or sale brings the count to zero, the item finds its inventory through
 * InventoryModel.GetInventory and asks it to drop the entry. Sell also credits the sale value to
 * UserModel.Money.
 */
using System;
using System.Linq;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class InventoryItemLimitBreakMaterial : IInventoryItem, ISalesItem
    {
        private UserLimitBreakMaterialInventoryDataEntry userHeld;
        private LimitBreakMaterialItemData itemData;
        private const uint MAX_COUNT = 65535u;

        public InventoryItemLimitBreakMaterial(UserLimitBreakMaterialInventoryDataEntry inUserHeld)
        {
            userHeld = inUserHeld;
            itemData = InventoryDataModel.GetItemData<LimitBreakMaterialItemData>(InventoryItemType.LimitBreakMaterial, inUserHeld.ElementID);
            if (userHeld == null || itemData == null)
                UnityEngine.Debug.LogWarning("Can't initialize InventoryItemLimitBreakMaterial.");
        }

        // Interface IInventoryItem
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return userHeld.ID; } }
        public uint Count { get { return (uint)userHeld.Count; } }
        public uint MaxCount { get { return MAX_COUNT; } }
        /// <summary>
        /// Returns the current time from DateUtil on every read, not a stored acquisition time.
        /// </summary>
        public long LastGotTime { get { return DateUtil.UnixTime(); } }
        public bool IsNew { get { return false; } }
        public uint SalesPrice { get { return itemData.Data.SalesPrice; } }
        public uint SalesCountMax { get { return (uint)userHeld.Count; } }
        public bool Increase(uint num)
        {
            // Example: Count 65500 plus num 40 gives 65540, which is above MAX_COUNT, so it
            // returns false and the stack is unchanged.
            uint afterCount = this.Count + num;
            if (afterCount > this.MaxCount)
                return false;
            userHeld.Count = (int)afterCount;
            return true;
        }
        public bool Decrease(uint num)
        {
            // Asking for more than is held fails with no change. Reaching exactly zero removes the
            // entry from its inventory.
            if (this.Count < num)
                return false;
            userHeld.Count -= (int)num;

            if (userHeld.Count == 0)
            {
                IInventory inventory = InventoryModel.GetInventory(ItemData.ItemType);
                inventory.RemoveEntry(InstanceID);
            }
            return true;
        }
        /// <summary>
        /// Returns uint.MaxValue and changes nothing when num exceeds the held count. Otherwise it
        /// returns price times num; for example, 3 units at SalesPrice 100 remove 3 from the stack
        /// and add 300 to Money.
        /// </summary>
        public uint Sell(uint num)
        {
            if (num > SalesCountMax)
                return uint.MaxValue;

            userHeld.Count -= (int)num;
            if (userHeld.Count == 0)
            {
                IInventory inventory = InventoryModel.GetInventory(ItemData.ItemType);
                inventory.RemoveEntry(InstanceID);
            }

            uint sum = this.SalesPrice * num;
            Landetix.Model.UserModel user=ModelFacade.Get<UserModel>() as UserModel;
            user.Money += (int)sum;

            return sum;
        }
        #endregion

    }   //    class InventoryItemLimitBreakMaterial : IInventoryItem
}
