/*
 * Represents the player's gem balance as an inventory item over one user virtual-currency entry,
 * selected by its CurrencyID, with GemItemData supplying display data and the cap. The constructor
 * throws if either is missing. Every change goes through SetCount, which writes the entry's Total
 * and raises a GemUpdated event. PurchaseGacha hands gem-paid purchases to GachaPurchaseManager.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent.Gacha;
    using Landetix.TransactionObject;
    using System;

    public class InventoryItemGem : IInventoryItem
    {
        private UserVirtualCurrencyEntry userVirtualCurrencyGem;
        private GemItemData itemData;

        public InventoryItemGem()
        {
            // The currency entry is picked by a fixed CurrencyID value, and GetItemData is called
            // with the Gem type alone, without an element ID.
            this.userVirtualCurrencyGem = InventoryModel.GetDaoEntry<UserVirtualCurrency, UserVirtualCurrencyEntry>(n => n.CurrencyID == 100);
            this.itemData = InventoryDataModel.GetItemData<GemItemData>(InventoryItemType.Gem);
            if ((this.userVirtualCurrencyGem == null) || (this.itemData == null))
            {
                throw new Exception("Can't initialize InventoryItemGem.");
            }
        }

        public bool Decrease(uint num)
        {
            // Spending more than the balance fails with no change. For example, with a balance of
            // 30, Decrease(50) returns false, while Decrease(30) sets 0.
            if (this.Count < num)
            {
                return false;
            }
            return this.SetCount(this.Count - num);
        }

        public bool Increase(uint num)
        {
            return this.SetCount(this.Count + num);
        }

        public void PurchaseGacha(int gachaProductID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null)
        {
            GachaPurchaseManager.PurchaseGacha(gachaProductID, CurrencyID.Gem, quantity, onSuccessCallBack, onErrorCallBack, 0);
        }

        public bool SetCount(uint num)
        {
            this.userVirtualCurrencyGem.Total = num;
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.GemUpdated);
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
                // This is a single balance, not an instance, so the instance ID is 0.
                return 0;
            }
        }

        public uint Count
        {
            get
            {
                return this.userVirtualCurrencyGem.Total;
            }
        }

        public uint MaxCount
        {
            get
            {
                // The cap is read from the currency master entry's MaxCount.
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
