/*
 * Wraps the player's held count of one battle-power recovery item. If no held entry is given, one
 * with count 0 is created and inserted into the user consumption item DAO, so the wrapper always
 * has an entry to read and write. Count changes are written straight to that entry.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Inventory
{
    public class InventoryItemBattlePowerRecoverItem : IInventoryItem
    {
        private const uint INVALID_NUM = uint.MaxValue;

        #region fields
        private UserConsumptionItemInventoryDataEntry userHeld;
        private BattlePowerRecoverItemData itemData;
        #endregion

        public InventoryItemBattlePowerRecoverItem(InventoryItemType itemType, UserConsumptionItemInventoryDataEntry inUserHeld)
        {
            userHeld = inUserHeld;
            if (userHeld == null)
            {
                // The DAO instance is fetched directly here rather than through InventoryModel.
                UserConsumptionItemInventoryData userData = TeldaRel.Transaction.Dao.GetInstance<UserConsumptionItemInventoryData>();
                userHeld = new UserConsumptionItemInventoryDataEntry(itemType.ElementID, 0);
                userData.InsertEntry(userHeld);
                Debug.Log(string.Format("BattlePowerItem has inserted. [ID={0}, ElementID={1}]", userHeld.ID, itemType.ElementID));
            }

            itemData = InventoryDataModel.GetItemData<BattlePowerRecoverItemData>(itemType, itemType.ElementID);
        }

        #region IInventoryItem implements
        public IItem ItemData
        {
            get { return itemData; }
        }

        public uint InstanceID
        {
            get { return userHeld.ID; }
        }

        public uint Count
        {
            get { return userHeld.Count; }
        }

        public uint MaxCount
        {
            get { return INVALID_NUM; }
        }

        public long LastGotTime
        {
            // This returns the current time on every read, not a stored acquisition time.
            get { return DateUtil.UnixTime(); }
        }

        public bool IsNew
        {
            get { return false; }
        }

        public bool Increase(uint num)
        {
            uint newCount = Count + num;
            if (newCount > MaxCount)
                return false;

            userHeld.Count = newCount;
            return true;
        }

        public bool Decrease(uint num)
        {
            // When num exceeds the held count, the change is refused and the count is left alone,
            // so it never goes below zero. Decrease(0) always succeeds.
            if (Count < num)
                return false;

            uint newCount = Count - num;
            userHeld.Count = newCount;
            return true;
        }
        #endregion

    }
}
