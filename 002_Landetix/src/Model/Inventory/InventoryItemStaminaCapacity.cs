/*
 * Treats the player's maximum stamina, UserModel.StaminaMax, as an inventory item bounded by the
 * MaxCapacity of a capacity master entry. The value it changes is the MaxCount that
 * InventoryItemStamina reports. Successful changes raise InventoryModifiedEvent with
 * StaminaCapacityUpdated after the write; rejected ones raise nothing. Construction throws when
 * the user model or master data is missing.
 */
using System;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
	public class InventoryItemStaminaCapacity : IInventoryItem
	{
        protected UserModel user;
        protected StaminaCapacityItemData itemData;

        public InventoryItemStaminaCapacity()
        {
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<StaminaCapacityItemData>(InventoryItemType.StaminaCapacity);

            if (user == null || itemData == null)
                throw (new Exception("Can't initialize InventoryItemStaminaCapacity."));
        }

        #region // Interface of IInventoryItem
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return (uint)user.StaminaMax; } }
        public uint MaxCount { get { return itemData.Data.MaxCapacity; } }
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            // Example: StaminaMax 120 and MaxCapacity 150. num 20 sets 140 and fires the event;
            // num 40 gives 160 and returns false.
            uint afterCount = this.Count + num;
            if (afterCount > this.MaxCount)
                return false;

            user.StaminaMax = (int)afterCount;

			InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.StaminaCapacityUpdated);

            return true;   
        }

        public bool Decrease(uint num)
        {
            // Lowering by more than the current maximum is refused.
            if (this.Count < num)
                return false;
            user.StaminaMax -= (int)num;

			InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.StaminaCapacityUpdated);

            return true;
        }
        #endregion

	}	// public class InventoryItemStaminaCapacity : IInventoryItem
}
