/*
 * Exposes the player's material balance, stored in UserModel.Material, as an inventory item capped
 * by the MaxCount of its currency master entry. Construction throws when the user model or the
 * master data is missing.
 */
using System;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class InventoryItemMaterial : IInventoryItem
    {
        private UserModel user;
        private MaterialItemData itemData;

        public InventoryItemMaterial()
        {
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<MaterialItemData>(InventoryItemType.Material);
            if (user == null || itemData == null)
                throw (new Exception("Can't initialize InventoryItemMaterial."));
        }

        // Interface
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return (uint)user.Material; } }
        public uint MaxCount {get { return this.itemData.Data.MaxCount; }}
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            // Example: Material 900, MaxCount 1000 and num 150 give 1050, so it returns false and
            // Material stays at 900.
            uint afterCount = Count + num;
            if (afterCount > MaxCount)
                return false;
            user.Material = (int)afterCount;
            return true;
        }

        public bool Decrease(uint num)
        {
            // Asking for more than is held fails without change, so this method never takes
            // Material below zero.
            if (num > this.Count)
                return false;
            user.Material -= (int)num;
            return true;
        }
        #endregion
    }		// public class InventoryItemMaterial : IInventoryItem
}
