/*
 * Presents the user's battle power as an inventory item. Counts come from UserModel.BattlePower,
 * and Increase and Decrease forward to its Recover and Reduce, returning their result. There is no
 * per-instance entry, so InstanceID and LastGotTime are 0.
 */
namespace Landetix.Model.Inventory
{
    public class InventoryItemBattlePower : IInventoryItem
    {
        #region fields
        private UserModel user;
        private BattlePowerItemData itemData;
        #endregion

        public InventoryItemBattlePower()
        {
            user = ModelFacade.Get<UserModel>();
            itemData = InventoryDataModel.GetItemData<BattlePowerItemData>(InventoryItemType.BattlePower);

            // Only a warning is logged. With no user model, Count, Increase and Decrease throw
            // NullReferenceException.
            if (user == null || itemData == null)
            {
                Debug.LogWarning("Can't initialize InventoryItemBattlePower.");
            }
        }

        #region IInventoryItem implements
        public IItem ItemData
        {
            get { return itemData; }
        }
        public uint InstanceID { get { return 0; } }

        public uint Count { get { return (uint)user.BattlePower.Value; } }

        public uint MaxCount { get { return (uint)BattlePower.MaxValue; } }

        public long LastGotTime { get { return 0; } }

        public bool IsNew { get { return false; } }

        public bool Increase(uint num)
        {
            return user.BattlePower.Recover((int)num);
        }

        public bool Decrease(uint num)
        {
            return user.BattlePower.Reduce((int)num);
        }
        #endregion

    }
}
