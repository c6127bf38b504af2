/*
 * Presents the item-capacity limit as a read-only inventory item. Both Count and MaxCount report
 * the master entry's MaxCapacity, and Increase and Decrease change nothing while still reporting
 * success.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class InventoryItemItemCapacity : IInventoryItem
    {
		private UserModel user;
		private ItemCapacityData itemData;

        public InventoryItemItemCapacity()
        {
            // A failed lookup only logs a warning. itemData can then stay null, and a later read
            // of Count or MaxCount throws NullReferenceException.
            user = ModelFacade.Get<UserModel>() as UserModel;
            itemData = InventoryDataModel.GetItemData<ItemCapacityData>(InventoryItemType.ItemCapacity);
            if (user == null || itemData == null)
                UnityEngine.Debug.LogWarning("Can't initialize InventoryItemItemCapacity");
        }

        // Interface of IInventoryItem
        #region
        public IItem ItemData { get { return this.itemData; } }
        public uint InstanceID { get { return 0; } }
        public uint Count { get { return this.itemData.Data.MaxCapacity; } }
        public uint MaxCount {get { return this.itemData.Data.MaxCapacity; }}
        public long LastGotTime { get { return 0; } }
        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            // no operation.
            return true;
        }

        public bool Decrease(uint num)
        {
            // no operation.
            return true;
        }
        #endregion
    }
}
