/*
 * Represents the player's gold balance as an inventory item over the user virtual-currency entry
 * with a fixed CurrencyID, with GoldItemData supplying display data and the cap. The constructor
 * throws if either is missing. SetCount is the single write path: it updates Total and raises a
 * GoldUpdated event. Besides ordinary gold-paid gacha purchases, it offers the first gold gacha
 * purchase, and both are handed to GachaPurchaseManager.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent.Gacha;
    using Landetix.TransactionObject;
    using System;

    public class InventoryItemGold : IInventoryItem
    {
        private UserVirtualCurrencyEntry userVirtualCurrencyGold;
        private GoldItemData itemData;

        public InventoryItemGold()
        {
            this.userVirtualCurrencyGold = InventoryModel.GetDaoEntry<UserVirtualCurrency, UserVirtualCurrencyEntry>(n => n.CurrencyID == 0x65);
            this.itemData = InventoryDataModel.GetItemData<GoldItemData>(InventoryItemType.Gold);
            if ((this.userVirtualCurrencyGold == null) || (this.itemData == null))
            {
                throw new Exception("Can't initialize InventoryItemGold");
            }
        }

        public bool Decrease(uint num)
        {
            // Fails with no change when the amount exceeds the balance. For example, with a
            // balance of 100, Decrease(120) returns false, while Decrease(100) sets 0.
            if (num > this.Count)
            {
                return false;
            }
            return this.SetCount(this.Count - num);
        }

        public bool Increase(uint num)
        {
            // Adds through SetCount, so the new total is stored and a GoldUpdated event is raised.
            return this.SetCount(this.Count + num);
        }

        public void PurchaseFirstGacha(Action onSuccessCallBack, Action onErrorCallBack = null)
        {
            // A separate entry point for the first gold gacha, taking no product ID or quantity.
            GachaPurchaseManager.PurchaseFirstGoldGacha(onSuccessCallBack, onErrorCallBack);
        }

        public void PurchaseGacha(int gachaProductID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null)
        {
            GachaPurchaseManager.PurchaseGacha(gachaProductID, CurrencyID.Gold, quantity, onSuccessCallBack, onErrorCallBack, 0);
        }

        public bool SetCount(uint num)
        {
            this.userVirtualCurrencyGold.Total = num;
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.GoldUpdated);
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
                // There is one balance, so the instance ID is always 0, and LastGotTime is 0 as
                // well.
                return 0;
            }
        }

        public uint Count
        {
            get
            {
                return this.userVirtualCurrencyGold.Total;
            }
        }

        public uint MaxCount
        {
            get
            {
                return this.itemData.Data.MaxCount;
            }
        }

        public long LastGotTime
        {
            get
            {
                return 0L;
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
