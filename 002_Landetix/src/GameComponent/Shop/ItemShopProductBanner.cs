/*
 * Drives one purchasable product row in the shop list. Rebuild copies an IShopProduct's thumbnail,
 * name, count, price, currency and availability colors into the widgets, and hands the product and
 * dialog parent to the ShopPurchaseProduct component. The owning display sets Product, the drag
 * scroll view, the tap callback and the dialog parent, then calls Rebuild, and later Open or
 * Close. Open and Close run coroutines that play ShopBannerIn or ShopBannerOut and keep
 * IsInTransition true until the animation ends. A tap raises OnTapBannerCallback and then starts
 * the purchase. OnPurchaseFailed and OnPurchashCompleted pass purchase outcomes on to their
 * callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Shop
{
    [RequireComponent(typeof(UIWidget))]
    public class ItemShopProductBanner : GameBehaviour
    {
        /// <summary>
        /// Each callback receives this banner, so one handler can serve every row.
        /// </summary>
        public Action<ItemShopProductBanner> OnTapBannerCallback;
        public Action<ItemShopProductBanner> OnPurchaseFailedCallback;
        public Action<ItemShopProductBanner> OnPurchaseCompletedCallback;
        [SerializeField]
        UIThumbnail thumbnail;
        [SerializeField]
        UILabel unitSalesLabel;
        [SerializeField]
        UILabel itemNameLabel;
        [SerializeField]
        UINumber priceNumber;
        [SerializeField]
        UIThumbnail currencyIcon;
        [SerializeField]
        UIButton bannerButton;
        [SerializeField]
        Color availableBannerColor = Color.white;
        [SerializeField]
        Color disableBannerColor = Color.gray;
        [SerializeField]
        private Collider dragInputHandleCollision;
        /// <summary>
        /// Must be set before Rebuild, which reads it without a null check; OnTap returns early
        /// while it is null.
        /// </summary>
        IShopProduct product;
        [SerializeField]
        private ShopPurchaseProduct purchaseTransaction;
        /// <summary>
        /// Only copied into purchaseTransaction during Rebuild, so a change made after Rebuild has
        /// no effect until the next Rebuild.
        /// </summary>
        GameObject shopPurchaseTransactionDisplayParent;
        float openDelay = 0f;
        bool isInTransition = false;

        public IShopProduct Product { get { return product; } set { product = value; } }
        /// <summary>
        /// The setter adds a UIDragScrollView to the drag collider's object when it has none and
        /// points it at the given scroll view, so dragging on this row scrolls the list; with no
        /// drag collider the setter does nothing.
        /// </summary>
        public UIScrollView ScrollViewOForDragging
        {
            set
            {
                if (dragInputHandleCollision != null)
                {
                    UIDragScrollView dragScrollView = dragInputHandleCollision.GetComponent<UIDragScrollView>();
                    if (dragScrollView == null)
                    {
                        dragScrollView = dragInputHandleCollision.gameObject.AddComponent<UIDragScrollView>();
                    }
                    dragScrollView.scrollView = value;
                }
            }
            get
            { 
                UIDragScrollView dragScrollView = dragInputHandleCollision.GetComponent<UIDragScrollView>();
                if (dragScrollView != null)
                {
                    return dragScrollView.scrollView;
                }
                return null;
            }
        }
        public GameObject ShopPurchaseTransactionDisplayParent { get { return shopPurchaseTransactionDisplayParent; } set { shopPurchaseTransactionDisplayParent = value; } }
        /// <summary>
        /// Negative values are clamped, e.g. -0.2 becomes 0, so OpenTransition never waits a
        /// negative time.
        /// </summary>
        public float OpenDelay { get { return openDelay; } set { openDelay = Mathf.Max(0f, value); } }
        public bool IsInTransition { get { return isInTransition; } set { isInTransition = value; } }

        // ItemShopProductDisplayのほうから呼び出される
        public void Open()
        {
            // Starting a coroutine on an inactive GameObject fails, so pooled rows the display has
            // deactivated are skipped; their IsInTransition stays false and doesn't hold up the
            // display's wait loops.
            if (gameObject.activeSelf)
            {
                StartCoroutine("OpenTransition");
            }
        }
        public void Close()
        {
            if (gameObject.activeSelf)
            {
                StartCoroutine("CloseTransition");
            }
        }

        // 再構築
        virtual public void Rebuild()
        {
            // サムネイルの割り当て
            if (thumbnail != null)
            {
                thumbnail.ThumbnailPath = product.ThumbnailPath;
            }
            // アイテム名の指定
            if (itemNameLabel != null)
            {
                itemNameLabel.text = product.ItemName;
            }
            // 販売数の指定
            if (unitSalesLabel != null)
            {
                unitSalesLabel.text = StringUtility.ConvertHalfSizeNumericToFullSize(product.Count.ToString());
            }
            // 値段の指定
            if (priceNumber != null)
            {
                priceNumber.Number = (int)product.Price;
            }
            // 通貨アイコン
            if (currencyIcon != null)
            {
                // Only Gold selects the gold icon; every other currency value falls through to the
                // gem icon.
                if (product.Currency == TransactionObject.CurrencyID.Gold)
                {
                    currencyIcon.ThumbnailPath = string.Format("Textures/Common/item_gold.png");
                }
                else
                {
                    currencyIcon.ThumbnailPath = string.Format("Textures/Common/item_gem.png");
                }
            }
            // バナー背景色
            if (bannerButton != null)
            {
                // Only Available rows get the available color; any other availability, such as
                // OutOfPeriod, tints the button, the price label and the name label's effect with
                // the disabled color.
                if (product.Availability == ShopProductAvailability.Available)
                {
                    bannerButton.defaultColor = availableBannerColor;

                    priceNumber.CountLabel.color = availableBannerColor;
                    itemNameLabel.effectColor = availableBannerColor;
                }
                else
                {
                    bannerButton.defaultColor = disableBannerColor;

                    priceNumber.CountLabel.color = disableBannerColor;
                    itemNameLabel.effectColor =  disableBannerColor;
                }
            }
            // Run in OnTap purchases whatever product and dialog parent the latest Rebuild copied
            // here.
            purchaseTransaction.Product = Product;
            purchaseTransaction.DialogParentGameObject = shopPurchaseTransactionDisplayParent;
        }

        // Open前の準備
        public void SetupUIVisibilityBeforeOpen()
        {
            // The display calls this on every row before its open sequence, so the rows sit at the
            // start of ShopBannerIn while the header slides in and their stagger delays run.
            GetComponent<Animation>().SampleBegin("ShopBannerIn");
        }

        private IEnumerator OpenTransition()
        {
            // The flag is raised before the delay, so the display counts the row as busy while it
            // is still waiting to enter.
            isInTransition = true;

            // 自身を隠して
            GetComponent<Animation>().SampleBegin("ShopBannerIn");

            // 指定秒数待つ
            yield return new WaitForSeconds(openDelay);

            // その上で呼び出し する
            GetComponent<Animation>().Play("ShopBannerIn");
            // 再生完了を待つ
            while (GetComponent<Animation>().IsPlaying("ShopBannerIn"))
            {
                yield return null;
            }

            isInTransition = false;
        }
        private IEnumerator CloseTransition()
        {
            isInTransition = true;

            GetComponent<Animation>().Play("ShopBannerOut");
            // 再生完了を待つ
            while (GetComponent<Animation>().IsPlaying("ShopBannerOut"))
            {
                yield return null;
            }

            isInTransition = false;
        }
        /// <summary>
        /// Does nothing when no handler is assigned.
        /// </summary>
        public void OnPurchaseFailed()
        {
            if (OnPurchaseFailedCallback != null)
            {
                OnPurchaseFailedCallback(this);
            }
        }
        public void OnPurchashCompleted()
        {
            if (OnPurchaseCompletedCallback != null)
            {
                OnPurchaseCompletedCallback(this);
            }
        }
        public void OnTap()
        {
            // Without a product the tap callback is suppressed as well as the purchase.
            if (product == null)
            {
                return;
            }
            if (OnTapBannerCallback != null)
            {
                OnTapBannerCallback(this);
            }
            if (purchaseTransaction != null)
            {
                purchaseTransaction.Run();
            }
        }
    }
}
