/*
 * Connects one kind of box gacha ticket to the player's virtual currency balance. Callers set
 * CurrencyID and ItemType and then call Initialize, which looks up the currency entry and the
 * ticket item data. Before that, every count, path and change member throws
 * NullReferenceException. Changes go through SetCount, which writes the new total and raises
 * BoxGachaTicketUpdated on InventoryModifiedEvent. Spending tickets on a gacha is handed to
 * GachaPurchaseManager with this ticket's currency.
 */
using System;
using Landetix.GameComponent.Gacha;
using Landetix.TransactionObject;
using Landetix.Dao.MutableDao;

namespace Landetix.Model.Inventory
{
    /// <summary>
    /// BoxGachaTicketのInventoryItem
    /// </summary>
    public class InventoryItemBoxGachaTicket : IInventoryItem
    {
        #region fields
        // UserData Entry
        protected UserVirtualCurrencyEntry userVirtualCurrencyBoxGachaTicket;

        // Item MasterData
        protected BoxGachaTicketItemData itemData;
        #endregion

        public InventoryItemBoxGachaTicket()
        {
        }

        #region InventoryItemBoxGachaTicket independant properties
        /// <summary>
        /// Itemとの紐づき時に参照に利用する。
        /// </summary>
        public CurrencyID CurrencyID
        {
            // This must be set before Initialize. Its numeric value selects the
            // UserVirtualCurrency entry and is also passed to PurchaseGacha.
            get;
            set;
        }

        /// <summary>
        /// ItemType
        /// </summary>
        public InventoryItemType ItemType
        {
            // This must be set before Initialize, where it selects the BoxGachaTicketItemData
            // through InventoryDataModel.
            get;
            set;
        }
        #endregion

        #region IInventoryItem implements
        public IItem ItemData
        {
            get { return itemData; }
        }

        /// <summary>
        /// 個体情報ID
        /// </summary>
        public uint InstanceID { get { return 0; } }

        /// <summary>
        /// 個数を返す。
        /// </summary>
        public uint Count
        {
            // The ticket count is the currency entry's Total, so it follows any change to that
            // entry, including changes made outside this class.
            get { return userVirtualCurrencyBoxGachaTicket.Total; }
        }

        /// <summary>
        /// MaxCountを返します。
        /// </summary>
        public uint MaxCount
        {
            // This is fixed at 999, and Increase and SetCount do not check it; the value is only
            // reported.
            get { return 999; }
        }

        /// <summary>
        /// 最終取得時刻
        /// </summary>
        public long LastGotTime
        {
            get { return 0; }
        }

        /// <summary>
        /// Inventoryに追加された際に付与される"new"フラグ
        /// </summary>
        public bool IsNew
        {
            get { return false; }
        }

        public string ThumbnailImagePath
        {
            // All path properties use ImageID from the ticket item data and differ only in
            // IconType and in icon versus mask. The thumbnail, small thumbnail, normal and
            // box-line icons each have a matching mask path.
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.ThumbNail); }
        }

        public string SmallThumbnailImagePath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.SmallThumbNail); }
        }

        /// <summary>
        /// IconImagePath
        /// </summary>
        public string IconImagePath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.Normal); }
        }

        /// <summary>
        /// 白ライン画像
        /// </summary>
        public string WhiteLineImagePath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.BoxAcceptedLine); }
        }

        /// <summary>
        /// ThumbnailMask
        /// </summary>
        public string ThumbnailImageMaskPath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.ThumbNail); }
        }

        /// <summary>
        /// SmallThumbnailMask
        /// </summary>
        public string SmallThumbnailImageMaskPath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.SmallThumbNail); }
        }

        /// <summary>
        /// IconMask
        /// </summary>
        public string IconImageMaskPath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.Normal); }
        }

        /// <summary>
        /// WhiteLineMask
        /// </summary>
        public string WhiteLineImageMaskPath
        {
            get { return Landetix.Library.Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Landetix.Library.Resource.Path.Item.IconType.BoxAcceptedLine); }
        }
        #endregion

        #region InventoryItemBoxGachaTicket new methods
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // This matches the entry whose CurrencyID equals this ticket's CurrencyID cast to
            // uint.
            userVirtualCurrencyBoxGachaTicket = InventoryModel.GetDaoEntry<UserVirtualCurrency, UserVirtualCurrencyEntry>(n => n.CurrencyID == (uint)CurrencyID);
            itemData = InventoryDataModel.GetItemData<BoxGachaTicketItemData>(ItemType);

            // If either lookup fails, Initialize throws, so an item that initialized without error
            // holds both references.
            if (userVirtualCurrencyBoxGachaTicket == null || itemData == null)
            {
                throw new System.Exception("Can't initialize InventoryItemBoxGachaTicket.");
            }
        }

        /// <summary>
        /// Count + numを設定する。上限は考慮しない。
        /// </summary>
        public bool Increase(uint num)
        {
            // No upper bound is applied, so a total over 999 is stored as is; for example, 998
            // plus 5 sets 1003.
            uint newCount = Count + num;
            return SetCount(newCount);
        }

        /// <summary>
        /// Decrease
        /// </summary>
        public bool Decrease(uint num)
        {
            // When num exceeds the current total, the change is refused and no event is raised.
            // For example, with a total of 3, Decrease(5) returns false and Decrease(3) sets 0.
            if (Count < num)
                return false;
            return SetCount(Count - num);
        }

        /// <summary>
        /// SetCount
        /// </summary>
        public bool SetCount(uint num)
        {
            // The event runs the All handlers first and then the BoxGachaTicketUpdated handlers,
            // synchronously, before this method returns. It always returns true.
            userVirtualCurrencyBoxGachaTicket.Total = num;
            Landetix.Model.Inventory.InventoryModifiedEvent.Cause(Landetix.Model.Inventory.InventoryModifiedEvent.EventType.BoxGachaTicketUpdated);

            return true;
        }

        /// <summary>
        /// ボックスガチャチケット消費処理
        /// </summary>
        public void PurchaseGacha(int gachaProductID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null)
        {
            // This only passes the call through to GachaPurchaseManager. Total is not changed
            // here, and the outcome is reported through the callbacks.
            GachaPurchaseManager.PurchaseGacha(gachaProductID, CurrencyID, quantity, onSuccessCallBack, onErrorCallBack);
        }
        #endregion
    }
}
