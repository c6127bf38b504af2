/*
 * Shows the products of one shop category: a header banner above a scrolling grid of product rows,
 * plus a notice about purchase limits. Rebuild must run before Open, because it creates the header
 * banner that Open uses. Rebuild fetches products from ShopModel, reuses or creates pooled rows,
 * wires their callbacks and updates the notice. Open and Close run coroutines that sequence the
 * header slide-in, the staggered row entry and the panel animation, holding a touch guard for the
 * whole sequence. A completed purchase rebuilds the list, and an expired product's failed purchase
 * rebuilds it and then reports through OnTapBackButtonCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Shop
{
    public class ItemShopProductDisplay : GameBehaviour
    {
        public Action OnTapBackButtonCallback;
        /// <summary>
        /// Copied into each row when the row is created; delegates are immutable values, so a
        /// handler assigned here later doesn't reach rows that already exist.
        /// </summary>
        public Action<ItemShopProductBanner> OnTapProductBannerCallback;

        [SerializeField]
        private UIPanel rootPanel;
        [SerializeField]
        private UIWidget productTypeBannerAnchor;
        [SerializeField]
        private UIGrid productBannerGrid;
        [SerializeField]
        private UIScrollView productBannerScrollView;
        [SerializeField]
        private UILabel limitationNotice;

        [SerializeField]
        float productTypeBannerAnimDuration = 0.3f;
        [SerializeField]
        float productBannerSlideinDelay = 0.1f;

        private List<ItemShopProductBanner> banners = new List<ItemShopProductBanner>();
        private ItemShopProductTypeBanner typeBanner;
        /// <summary>
        /// Null until the first Rebuild, so that call always takes the discard branch on the
        /// still-empty pool.
        /// </summary>
        private string bannerPrefabLoadPathInUse = null;

        private ShopProductType productTypeToDisplay = ShopProductType.SoldierCapacity;
        /// <summary>
        /// World position the header is placed at before it tweens back to its anchor;
        /// SetSelectedBannerPositionToDefault uses the anchor itself, so with that default the
        /// header doesn't move.
        /// </summary>
        private Vector3 selectedBannerPosition = new Vector3();
        /// <summary>
        /// Set true at the start of the open coroutine and false only at the end of the close one,
        /// so IsOpen stays true throughout both transitions.
        /// </summary>
        private bool isOpen = false;


        public ShopProductType ProductTypeToDisplay { get { return productTypeToDisplay; } set { productTypeToDisplay = value; } }
        public Vector3 SelectedBannerPosition { set { selectedBannerPosition = value; } get { return selectedBannerPosition; } }
        public void SetSelectedBannerPositionToDefault()
        {
            selectedBannerPosition = productTypeBannerAnchor.transform.position;
        }
        public bool IsOpen { get { return isOpen; } }

        // ItemShopDialogのほうから呼び出される
        public void Open()
        {
            // Poses the panel and every row at the start of their in-animations before the
            // coroutine begins, so nothing shows in its final pose while the header slides in;
            // typeBanner must already exist from Rebuild.
            GetComponent<Animation>().SampleBegin("ItemShopProductDisplayIn");
            typeBanner.SetupUIVisibilityBeforeOpen();
            foreach (ItemShopProductBanner banner in banners)
            {
                banner.SetupUIVisibilityBeforeOpen();
            }

            StartCoroutine("OpenTransition");
        }
        public void Close()
        {
            StartCoroutine("CloseTransition");
        }

        /// <summary>
        /// Banners are pooled: only missing ones are created, surplus ones are deactivated. Banners
        /// built from another prefab are destroyed when the category kind changes.
        /// </summary>
        public void Rebuild()
        {
            string productTypeBannerPrefabLoadPath = "Prefabs/Shop/ItemShopProductTypeBanner";
            // The header banner is created once and reused for every category; it opens without
            // animation and ignores input because here it only labels the list.
            if (typeBanner == null)
            {
                typeBanner = UIMisc.AddChildWithResourceLoadAndGetComponent(gameObject, productTypeBannerPrefabLoadPath, typeof(ItemShopProductTypeBanner)) as ItemShopProductTypeBanner;
                typeBanner.transform.parent = productTypeBannerAnchor.transform;
                typeBanner.transform.localScale = Vector3.one;
                typeBanner.transform.localPosition = Vector3.zero;

                typeBanner.OpenImmediately = true;
                typeBanner.IgnoreInput = true;
            }

            List<IShopProduct> productList = ShopModel.GetProducts(productTypeToDisplay);

            // バナープレファブの指定
            string productBannerPrefabLoadPath = "Prefabs/Shop/ItemShopProductBanner";
            // Composite categories use another prefab and drop out-of-period products. Switching
            // to a category of the other kind discards the banners made from the other prefab.
            if (ShopModelUtility.IsCompositeProduct(ProductTypeToDisplay))
            {
                productBannerPrefabLoadPath = "Prefabs/Shop/ItemShopCompositeProductBanner";

                // Example: products that are Available, OutOfPeriod and Available give a two-row
                // list; non-composite categories keep out-of-period products and show them with
                // the disabled color.
                List<IShopProduct> tmpList = new List<IShopProduct>();
                foreach (IShopProduct product in productList)
                {
                    if (product.Availability != ShopProductAvailability.OutOfPeriod)
                    {
                        tmpList.Add(product);
                    }
                }

                productList = tmpList;
            }

            // Rows built from the other prefab can't be reused, so the pool is emptied;
            // deactivating first hides them at once, because Object.Destroy only takes effect at
            // the end of the frame.
            if (bannerPrefabLoadPathInUse != productBannerPrefabLoadPath)
            {
                foreach (ItemShopProductBanner oldBanner in banners)
                {
                    oldBanner.gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(oldBanner.gameObject);
                }
                banners.Clear();
                bannerPrefabLoadPathInUse = productBannerPrefabLoadPath;
            }

            // バナーが足りない場合は生成
            if (banners.Count < productList.Count)
            {
                for (int i = 0, iC = productList.Count - banners.Count; i < iC; ++i)
                {
                    ItemShopProductBanner banner = UIMisc.AddChildWithResourceLoadAndGetComponent(productBannerGrid.gameObject, productBannerPrefabLoadPath, typeof(ItemShopProductBanner)) as ItemShopProductBanner;
                    // New rows get the drag scroll view, the current tap callback and this display
                    // as the parent for purchase dialogs.
                    banner.ScrollViewOForDragging = productBannerScrollView;
                    banner.OnTapBannerCallback = OnTapProductBannerCallback;
                    banner.ShopPurchaseTransactionDisplayParent = gameObject;
                    banners.Add(banner);
                }
            }

            // タイプバナーの構築
            typeBanner.ProductType = productTypeToDisplay;

            typeBanner.Rebuild();

            // バナーの構築
            for (int i = 0; i < productList.Count; ++i)
            {
                // Rows are matched to products by index; the purchase callbacks are reassigned on
                // every Rebuild, replacing closures that captured an older product.
                IShopProduct product = productList[i];
                ItemShopProductBanner banner = banners[i];
                banner.Product = product;

                // Only a failure where the product has gone out of period, and only when a back
                // handler exists, refreshes the list and leaves through the back callback; any
                // other failure leaves the list as it is.
                banner.OnPurchaseFailedCallback = (b) =>
                {
                    if (b.Product.Availability == ShopProductAvailability.OutOfPeriod && OnTapBackButtonCallback != null)
                    {
                        Rebuild();
                        OnTapBackButtonCallback();
                    }
                };

                banner.OnPurchaseCompletedCallback = (b) =>
                {
                    // product is declared inside the loop, so each closure tells the product that
                    // row showed at this Rebuild, and then the list is rebuilt to reflect the
                    // purchase.
                    product.OnCompletePurchase();

                    Rebuild();
                };

                banner.Rebuild();
            }

            for (int i = 0; i < banners.Count; ++i)
            {
                ItemShopProductBanner banner = banners[i];
                // Surplus pooled rows are hidden, not destroyed; e.g. with 5 rows and 3 products,
                // indices 3 and 4 go inactive, and their Open and Close then skip themselves.
                banner.gameObject.SetActive(i < productList.Count);
            }

            string limitNotice = string.Empty;

            if (limitNotice == string.Empty)
            {
                // int.MaxValue marks a category with no purchase limit; otherwise a positive
                // remaining count gives the limit notice with count and unit, and zero or less
                // gives the no-available-item notice.
                int notices = ShopModelUtility.GetPurchaseRestNumToLimitation(productTypeToDisplay);
                if (notices != int.MaxValue)
                {
                    if (notices > 0)
                    {
                        limitNotice = TeldaRel.Localize.Text.Get("shop.purchase_count_limit_notice", ShopModelUtility.GetNumStringWithUnit(productTypeToDisplay, notices));
                    }
                    else
                    {
                        limitNotice = TeldaRel.Localize.Text.Get("shop.purchase_no_available_item", ShopModelUtility.GetCategoryName(productTypeToDisplay));
                    }
                }
            }

            // With no limit notice, a list in which no product is Available, including an empty
            // list, still gets the no-available-item notice.
            if (limitNotice == string.Empty)
            {
                if (productList.Find(n => n.Availability == ShopProductAvailability.Available) == null)
                {
                    limitNotice = TeldaRel.Localize.Text.Get("shop.purchase_no_available_item", ShopModelUtility.GetCategoryName(productTypeToDisplay));
                }
            }

            if (!string.IsNullOrEmpty(limitNotice))
            {
                limitationNotice.gameObject.SetActive(true);
                limitationNotice.text = limitNotice;
            }
            else
            {
                limitationNotice.gameObject.SetActive(false);
            }


            // The grid re-lays its children on its next update after rows were added or
            // deactivated.
            productBannerGrid.repositionNow = true;
        }
        public void ResetScrollPosition()
        {
            productBannerScrollView.ResetPosition();
        }

        /// <summary>
        /// Recomputes the scroll bounds from the current rows, then invalidates the root panel so
        /// the rows redraw.
        /// </summary>
        public void Redraw()
        {
            productBannerScrollView.InvalidateBounds();

            // バナーの再描画
            rootPanel.Invalidate(true);
        }

        /// <summary>
        /// Keys combine type name and instance ID, so two displays, or one display's open and
        /// close, don't release each other's touch guard; virtual so a subclass can supply its own
        /// keys.
        /// </summary>
        virtual protected string OpenTouchGuardKey { get { return GetType().Name + "." + GetInstanceID() + ".Open"; } }
        virtual protected string CloseTouchGuardKey { get { return GetType().Name + "." + GetInstanceID() + ".Close"; } }

        #region Transition

        private IEnumerator OpenTransition()
        {
            isOpen = true;

            // Touch input stays blocked for the whole sequence and is released only after the
            // panel animation and Redraw.
            TouchGuardManager.Guard(OpenTouchGuardKey);

            // The header jumps to selectedBannerPosition in world space, and iTween then moves it
            // back to local zero under its anchor; the loop waits until no iTween remains on the
            // header object.
            typeBanner.transform.position = selectedBannerPosition;
            typeBanner.Open();
            // ベースの位置までスライドインさせる
            iTween.MoveTo(typeBanner.gameObject, iTween.Hash("position", Vector3.zero, "time", productTypeBannerAnimDuration, "isLocal", true));
            while (iTween.Count(typeBanner.gameObject) != 0)
            {            
                yield return null;
            }

            // バナーの上から、遅らせてイン
            for (int bannerI = 0; bannerI < banners.Count; ++bannerI)
            {
                ItemShopProductBanner banner = banners[bannerI];
                // Rows enter one after another from the top, e.g. with a 0.1 s step the fourth row
                // (index 3) waits 0.3 s; inactive pool rows sit at the end, so they add no delay
                // to visible ones.
                banner.OpenDelay = productBannerSlideinDelay * bannerI;
                banner.Open();
            }

            // 全てのバナーの表示完了を待つ
            while (true)
            {
                bool bPlaying = false;
                foreach (ItemShopProductBanner banner in banners)
                {
                    bPlaying |= banner.IsInTransition;
                }
                if (!bPlaying)
                {
                    break;
                }
                yield return null;
            }

            // Bounds and scrollbars are refreshed only once the rows have reached their final
            // positions.
            productBannerScrollView.InvalidateBounds();
            productBannerScrollView.UpdateScrollbars();

            // The panel's in-animation, sampled at its start in Open, plays last, after every row
            // has arrived.
            GetComponent<Animation>().Play("ItemShopProductDisplayIn");
            while (true)
            {
                bool bPlaying = false;
                bPlaying |= GetComponent<Animation>().IsPlaying("ItemShopProductDisplayIn");

                if (!bPlaying)
                {
                    break;
                }
                yield return null;
            }

            Redraw();

            TouchGuardManager.Unguard(OpenTouchGuardKey);
        }
        private IEnumerator CloseTransition()
        {
            // The panel, header and rows all leave at once; the loop waits for the panel animation
            // and for every banner's flag before it releases the guard and clears isOpen.
            TouchGuardManager.Guard(CloseTouchGuardKey);

            // 退場
            GetComponent<Animation>().Play("ItemShopProductDisplayOut");
            typeBanner.Close();
            foreach (ItemShopProductBanner banner in banners)
            {
                banner.Close();
            }

            // 再生完了を待つ
            while (true)
            {
                bool bPlaying = false;

                bPlaying |= GetComponent<Animation>().IsPlaying("ItemShopProductDisplayOut");
                bPlaying |= typeBanner.IsInTransition;
                foreach (ItemShopProductBanner banner in banners)
                {
                    bPlaying |= banner.IsInTransition;
                }

                if (!bPlaying)
                {
                    break;
                }
                yield return null;
            }

            TouchGuardManager.Unguard(CloseTouchGuardKey);

            isOpen = false;
        }
        #endregion

        #region Input Event

        /// <summary>
        /// The same callback is also invoked by the failed-purchase handler set in Rebuild.
        /// </summary>
        public void OnBackButtonClick()
        {
            if (OnTapBackButtonCallback != null)
            {
                OnTapBackButtonCallback();
            }
        }
        public void OnTransactionNoticeClick()
        {
            // The guard uses a fixed key and is released only inside the delegate handed to
            // WebViewManager, so touches stay blocked until that delegate runs.
            TouchGuardManager.Guard("ItemShopDialog.SpecialLawDialog");
            WebViewManager.Instance.OpenSpecialLawDialog(delegate { TouchGuardManager.Unguard("ItemShopDialog.SpecialLawDialog"); });
        }

        #endregion
    }
}
