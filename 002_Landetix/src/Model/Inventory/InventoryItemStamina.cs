/*
 * Presents the player's stamina as an inventory item that can only be spent. Count asks
 * UserModel.GetCurrentStamina(0), and MaxCount is UserModel.StaminaMax, the value that
 * InventoryItemStaminaCapacity edits. Increase always returns false.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
	public class InventoryItemStamina : IInventoryItem
	{
        private UserModel user;
        private StaminaItemData itemData;

        public InventoryItemStamina()
        {
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<StaminaItemData>(InventoryItemType.Stamina);
            if (user == null || itemData == null)
                UnityEngine.Debug.LogWarning("Can't initialize InventoryItemStamina.");
        }

        // Interface
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return (uint)user.GetCurrentStamina(0); } }
        public uint MaxCount { get { return (uint)user.StaminaMax; } }
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            //never charge.
            return false;
        }

        public bool Decrease(uint num)
        {
            // Spending is left entirely to UserModel.ReduceStamina, and its result is returned as
            // is. No count check is done here.
            return user.ReduceStamina(num);
        }
        #endregion

	}	// public class InventoryItemStamina : IInventoryItem
}
