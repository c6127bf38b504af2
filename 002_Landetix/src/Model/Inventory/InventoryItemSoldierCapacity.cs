/*
 * Treats the player's soldier slot count, UserModel.CharacterNum, as an inventory item bounded by
 * the MaxCapacity of a capacity master entry. Each successful Increase or Decrease writes the new
 * count and then raises InventoryModifiedEvent with CharacterCapacityUpdated, so listeners see the
 * updated value. Failed calls raise nothing. Construction only logs a warning when data is
 * missing.
 */
using System;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class InventoryItemSoldierCapacity : IInventoryItem
    {
        /// <summary>
        /// These fields are protected, so subclasses can reach the same user model and master data.
        /// </summary>
        protected UserModel user;
        protected SoldierCapacityItemData itemData;

        public InventoryItemSoldierCapacity()
        {
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<SoldierCapacityItemData>(InventoryItemType.SoldierCapacity);
            if (user == null || itemData == null)
                UnityEngine.Debug.LogWarning("Can't initialize InventoryItemSoldierCapacity");
        }

        // Interface of IInventoryItem
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return (uint)user.CharacterNum; } }
        public uint MaxCount {get { return this.itemData.Data.MaxCapacity; }}
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            // Example: CharacterNum 40, MaxCapacity 50 and num 15 give 55, so it returns false and
            // raises no event.
            uint afterCount = this.Count + num;
            if (afterCount > this.MaxCount)
                return false;

            user.CharacterNum = (int)afterCount;
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.CharacterCapacityUpdated);

            return true;
        }

        public bool Decrease(uint num)
        {
            // Lowering by more than the current count is refused before any write or event.
            if (this.Count < num)
                return false;

            user.CharacterNum -= (int)num;

            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.CharacterCapacityUpdated);

            return true;
        }
        #endregion

    }   //  class InventoryItemSoldierCapacity : IInventoryItem
}
