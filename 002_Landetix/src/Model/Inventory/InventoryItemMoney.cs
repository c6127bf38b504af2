/*
 * Exposes the player's money balance, stored in UserModel.Money, as an inventory item capped by
 * the MaxCount of its currency master entry. Construction throws if the user model or the master
 * data cannot be found, so every instance holds both.
 */
using System;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class InventoryItemMoney : IInventoryItem
    {
        private UserModel user;
        private MoneyItemData itemData;

        public InventoryItemMoney()
        {
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<MoneyItemData>(InventoryItemType.Money);
            if (user == null || itemData == null)
                throw( new Exception("Can't initialize InventoryItemMoney."));
        }

        // Interface
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return (uint)user.Money; } }
        public uint MaxCount {get { return this.itemData.Data.MaxCount; }}
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            // The sum is checked against MaxCount before anything is written. A total above the
            // cap returns false and leaves Money as it was.
            uint afterCount = Count + num;
            if (afterCount > MaxCount)
                return false;
            user.Money = (int)afterCount;
            return true;
        }

        public bool Decrease(uint num)
        {
            // Removing more than Count fails and leaves Money unchanged.
            if (num > this.Count)
                return false;
            user.Money -= (int)num;
            return true;
        }
        #endregion
    }		// public class InventoryItemMoney : IInventoryItem
}
