/*
 * Shows the gem shop's products in two areas: a horizontally paged row of discount frames, each
 * holding a fixed set of banner slots, and a scrolling grid of normal banners. Rebuild fills both
 * areas from the given lists and resets the grid's scroll position, and OpenTransition then plays
 * each normal banner's open animation with a staggered delay. The discount row pages one panel
 * width at a time through ScrollLeft and ScrollRight. Both block touches under one guard key until
 * the spring motion ends, then update currentFrameIndex and the arrow buttons. Taps on banners
 * from both areas go through OnTapBannerCallback to the public onTapBannerCallback field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Landetix.Model.Shop;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Shop {

    public class GemShopProductDisplay : GameBehaviour {

        #region Variables

        // MEMBERS : Fields

        public System.Action<GemShopProductBanner> onTapBannerCallback = null;

        [SerializeField]
        private GameObject parentObject;
        [SerializeField]
        private UIGrid displayRackContainer;
        [SerializeField]
        private GemShopProductBanner bannerPrefab;
        [SerializeField]
        private UIScrollView productBannerScrollView;
        [SerializeField]
        private GameObject discountFrameContainer;
        [SerializeField]
        private GemShopDiscountFrame discountFramePrefab;
        [SerializeField]
        private GameObject leftButtonObject;
        [SerializeField]
        private GameObject rightButtonObject;
        /// <summary>
        /// Index of the discount frame in view, where 0 is the leftmost; it changes only after a
        /// page scroll finishes.
        /// </summary>
        private int currentFrameIndex = 0;

        // MEMBERS : Callbacks

        public System.Action OnReopenCallback = () => {};

        // MEMBERS : Children

        [SerializeField]
        private float productTypeBannerInDuration = 0.05f;
        private List<GemShopProductBanner> DiscountGemBanners = new List<GemShopProductBanner>();
        /// <summary>
        /// Pool of normal banners; it only grows, and banners beyond the current product count are
        /// deactivated instead of destroyed.
        /// </summary>
        private List<GemShopProductBanner> normalGemBanners = new List<GemShopProductBanner>();
        /// <summary>
        /// Discount frames in left-to-right order, so an index here matches currentFrameIndex.
        /// </summary>
        private List<GemShopDiscountFrame> discountFrames = new List<GemShopDiscountFrame>();

        /// <summary>
        /// Key passed to both Guard and Unguard, so the pair lifts the same touch block.
        /// </summary>
        private readonly string TouchGuardKey = "GemShopProductDisplay.Guard";

        #endregion

        #region Operation

        /// <summary>
        /// Discount frames are rebuilt before the normal banners. Then the grid's scroll view is
        /// moved back to its start and each normal banner is prepared for OpenTransition, which is
        /// meant to run after this call.
        /// </summary>
        public void Rebuild(List<IShopProduct> normalGemProducts, List<ShopProductDiscountModel> shopProductDiscountModelList)
        {
            RebuildDiscountBanners(shopProductDiscountModelList);
            RebuildNormalBanners(normalGemProducts);

            displayRackContainer.GetComponentInChildren<UIScrollView>().ResetPosition();
            displayRackContainer.GetComponentInChildren<UIScrollView>().UpdateScrollbars(true);

            foreach (GemShopProductBanner banner in normalGemBanners) {
                banner.SetupUIVisibilityBeforeOpen();
            }

            // Asks the grid to lay out its children again, picking up banners that were just
            // added, activated or deactivated.
            displayRackContainer.repositionNow = true;
        }

        /// <summary>
        /// Destroys earlier frames and creates one frame per discount model, placed one panel width
        /// apart, each filled with a banner per product of that model.
        /// </summary>
        private void RebuildDiscountBanners(List<ShopProductDiscountModel> shopProductDiscountModelList) {

            if (leftButtonObject != null) {
                leftButtonObject.SetActive(false);
            }
            if (rightButtonObject != null) {
                rightButtonObject.SetActive(false);
            }
            
            // A null or empty list stops here, after both arrows are hidden.
            if (shopProductDiscountModelList == null || shopProductDiscountModelList.Count == 0) {
                return;
            }

            if (discountFrames != null) {
                foreach (GemShopDiscountFrame frame in discountFrames) {
                    if (frame != null) {
                        NGUITools.Destroy(frame.gameObject);
                    }
                }
                discountFrames = new List<GemShopDiscountFrame>();
            }

            discountFrames = new List<GemShopDiscountFrame>();
            currentFrameIndex = 0;
            // Moving the container and the clip offset back to zero brings the frame at x = 0 into
            // view, which matches currentFrameIndex 0.
            discountFrameContainer.transform.localPosition = Vector3.zero;
            UIPanel panel = discountFrameContainer.GetComponent<UIPanel>();
            panel.clipOffset = Vector2.zero;
            float panelWidth = discountFrameContainer.GetComponent<UIPanel>().width;

            for (int i = 0; i < shopProductDiscountModelList.Count; i++) {
                ShopProductDiscountModel model = shopProductDiscountModelList[i];

                GameObject discountFrameObj = NGUITools.AddChild(discountFrameContainer.gameObject, discountFramePrefab.gameObject);
                // Frames sit side by side: with a panel width of 600, frames 0, 1 and 2 are at x =
                // 0, 600 and 1200, so each page scroll shifts exactly one frame.
                discountFrameObj.transform.localPosition = new Vector3(i * panelWidth, 0, 0);
                GemShopDiscountFrame frame = discountFrameObj.GetComponent<GemShopDiscountFrame>();
                frame.Rebuild(model.MasterEntry);

                List<GameObject> bannerOffsetList = frame.BannerOffsetList;
                IList<IShopProduct> shopProductList = model.ShopProductList;
                // Each frame has a fixed set of banner slots; a model with 4 products in a frame
                // with 3 slots throws instead of leaving a product out.
                if(shopProductList.Count > bannerOffsetList.Count) {
                    throw new Exception("Gem products count is over.");
                }
                for (int n = 0; n < shopProductList.Count; n++)
                {
                    GameObject banner = NGUITools.AddChild(bannerOffsetList[n], bannerPrefab.gameObject);
                    // The zero-padded index keeps the names in slot order: slot 2 gets the prefix
                    // 002.
                    banner.name = string.Format("{0:000}_{1}_discount", n, banner.name);
                    GemShopProductBanner b = banner.GetComponent<GemShopProductBanner>();

                    b.Product = shopProductList[n];
                    b.ShopPurchaseTransactionDisplayParent = parentObject;

                    // Passing the method rather than the field lets a handler assigned to
                    // onTapBannerCallback later still receive taps.
                    b.OnTapBannerCallback = OnTapBannerCallback;
                    b.OnPurchaseFailedCallback = (GemShopProductBanner banner2) =>
                    {
                        // Only an out-of-period failure reopens the shop; other failures leave the
                        // display as it is.
                        if (banner2.Product.Availability == ShopProductAvailability.OutOfPeriod)
                        {
                            OnReopenCallback();
                        }
                    };
                    b.OnPurchaseCompletedCallback = (GemShopProductBanner banner2) =>
                    {
                        // The product records the purchase first, so the banner's Rebuild that
                        // follows shows the updated product state.
                        banner2.Product.OnCompletePurchase();
                        banner2.Rebuild();
                    };

                    b.Rebuild();
                }
                discountFrames.Add(frame);
            }
            // Centers the container on the first frame so the view starts at index 0 after every
            // rebuild.
            discountFrameContainer.GetComponent<UICenterOnChildExtended>().CenterOn(discountFrames[0].transform);
            discountFrameContainer.GetComponent<UICenterOnChildExtended>().Recenter();

            UpdateArrowButtons();
        }

        /// <summary>
        /// Reuses pooled banners and adds only as many as the product count exceeds the pool size,
        /// so repeated rebuilds do not keep creating objects.
        /// </summary>
        private void RebuildNormalBanners(List<IShopProduct> normalGemProducts)
        {
            if (this.normalGemBanners.Count < normalGemProducts.Count)
            {
                int neededAmount = (normalGemProducts.Count - this.normalGemBanners.Count);
                for (int i = 0; i < neededAmount; ++i)
                {
                    GameObject banner = NGUITools.AddChild(this.displayRackContainer.gameObject, this.bannerPrefab.gameObject);
                    // The index counts only the new banners: with 3 pooled banners and 5 products,
                    // the two new ones get the prefixes 000 and 001.
                    banner.name = string.Format("{0:000}_{1}", i, banner.name);
                    GemShopProductBanner b = banner.GetComponent<GemShopProductBanner>();
                    b.ScrollViewForDragging = this.productBannerScrollView;
                    b.ShopPurchaseTransactionDisplayParent = this.parentObject;
                    this.normalGemBanners.Add(b);
                }
            }

            // Pool entry i shows product i, so banner order follows the list order.
            for (int i = 0; i < normalGemProducts.Count; ++i)
            {
                GemShopProductBanner b = this.normalGemBanners[i];
                IShopProduct p = normalGemProducts[i];

                b.OnTapBannerCallback = this.OnTapBannerCallback;

                b.Product = p;
                b.Rebuild();
            }

            for (int i = 0; i < this.normalGemBanners.Count; ++i)
            {
                GemShopProductBanner b = this.normalGemBanners[i];
                // With 5 pooled banners and 3 products, banners 3 and 4 are hidden.
                b.gameObject.SetActive((i < normalGemProducts.Count));
            }
        }

        public void Redraw()
        {
            this.productBannerScrollView.InvalidateBounds();
        }

        /// <summary>
        /// Coroutine that opens every pooled normal banner with its delay, then waits until none
        /// reports IsInTransition before it refreshes the scroll bounds.
        /// </summary>
        public IEnumerator OpenTransition() {
            for (int i = 0; i < this.normalGemBanners.Count; ++i) {
                GemShopProductBanner banner = this.normalGemBanners[i];
                // With the default 0.05 seconds, banner 0 starts at once and banner 3 after 0.15
                // seconds.
                banner.OpenDelay = this.productTypeBannerInDuration * i;
                banner.Open();
            }

            // Checks once per frame; the loop ends on the first frame where no banner is in
            // transition.
            while (true) {
                bool bPlaying = false;
                foreach (GemShopProductBanner banner in this.normalGemBanners) {
                    bPlaying |= banner.IsInTransition;
                }

                if (!bPlaying) {
                    break;
                }

                yield return null;
            }

            // Bounds are refreshed only after the animations end, so the scroll area reflects the
            // banners' final layout.
            this.productBannerScrollView.InvalidateBounds();
            this.productBannerScrollView.UpdateScrollbars();
        
            this.Redraw();
        }

        public void OnTapBannerCallback(GemShopProductBanner banner) {
            if(onTapBannerCallback != null) {
                onTapBannerCallback(banner);
            }
        }

        /// <summary>
        /// Starts with both arrows hidden until a rebuild with discount frames decides which to
        /// show.
        /// </summary>
        void Awake() {

            if (leftButtonObject != null) {
                leftButtonObject.SetActive(false);
            }
            if (rightButtonObject != null)
            {
                rightButtonObject.SetActive(false);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Shows an arrow only toward another frame: with 3 frames, index 0 shows the right arrow,
        /// index 1 shows both and index 2 shows the left arrow; one frame or none shows neither.
        /// </summary>
        void UpdateArrowButtons()
        {
            leftButtonObject.SetActive(false);
            rightButtonObject.SetActive(false);
            if (discountFrames.Count <= 1)
            {
                leftButtonObject.SetActive(false);
                rightButtonObject.SetActive(false);
            }
            else if (currentFrameIndex == 0)
            {
                leftButtonObject.SetActive(false);
                rightButtonObject.SetActive(true);
            }
            else if (currentFrameIndex == discountFrames.Count - 1)
            {
                leftButtonObject.SetActive(true);
                rightButtonObject.SetActive(false);
            }
            else
            {
                leftButtonObject.SetActive(true);
                rightButtonObject.SetActive(true);
            }
        }

        /// <summary>
        /// The left arrow uses ScrollRight, which moves the container right and so brings the
        /// previous frame into view.
        /// </summary>
        public void OnLeftButtonClicked()
        {
            if (discountFrames.Count > 1)
            {
                ScrollRight();
            }
        }

        /// <summary>
        /// The right arrow uses ScrollLeft, which moves the container left and so brings the next
        /// frame into view.
        /// </summary>
        public void OnRightButtonClicked()
        {
            if (discountFrames.Count > 1)
            {
                ScrollLeft();
            }
        }

        /// <summary>
        /// Moves the spring target one panel width left; when the spring finishes,
        /// currentFrameIndex steps forward by one, capped at the last frame.
        /// </summary>
        public void ScrollLeft() {
            // Touches stay blocked until onFinished runs, so a second scroll cannot start before
            // the index is updated.
            TouchGuardManager.Guard(TouchGuardKey);

            leftButtonObject.SetActive(false);
            rightButtonObject.SetActive(false);

            UIPanel panel = discountFrameContainer.GetComponent<UIPanel>();
            SpringPanel springPanel = discountFrameContainer.GetComponent<SpringPanel>();

            float width = panel.width;
            // The new target is based on the spring's previous target rather than the current
            // position, so it lands on a frame boundary.
            Vector3 targetPosition = springPanel.target;
            targetPosition.x -= width;

            SpringPanel springPanel2 = SpringPanel.Begin(discountFrameContainer, targetPosition, springPanel.strength);

            springPanel2.onFinished = () => {
                if(discountFrames.Count > 1)
                {
                    // With 3 frames at index 2, the index stays 2.
                    currentFrameIndex = Mathf.Min(discountFrames.Count - 1, currentFrameIndex + 1);
                }
                else
                {
                    currentFrameIndex = 0;
                }
                UpdateArrowButtons();
                TouchGuardManager.Unguard(TouchGuardKey);
            };
        }

        /// <summary>
        /// Mirrors ScrollLeft: moves the target one panel width right and steps the index back by
        /// one, never below 0.
        /// </summary>
        public void ScrollRight() {
            TouchGuardManager.Guard(TouchGuardKey);

            leftButtonObject.SetActive(false);
            rightButtonObject.SetActive(false);


            UIPanel panel = discountFrameContainer.GetComponent<UIPanel>();
            SpringPanel springPanel = discountFrameContainer.GetComponent<SpringPanel>();

            float width = panel.width;
            Vector3 targetPosition = springPanel.target;
            targetPosition.x += width;

            SpringPanel springPanel2 = SpringPanel.Begin(discountFrameContainer, targetPosition, springPanel.strength);

            springPanel2.onFinished = () => {
                if (discountFrames.Count > 1)
                {
                    currentFrameIndex = Mathf.Max(0, currentFrameIndex - 1);
                }
                else
                {
                    currentFrameIndex = 0;
                }
                UpdateArrowButtons();
                TouchGuardManager.Unguard(TouchGuardKey);
            };
        }
        #endregion
    }
}
