/*
 * Shows the header for one shop category. Rebuild fills its thumbnail and name from
 * ShopModelUtility for ProductType, and shows how much of the related inventory item is held,
 * either as a count against a limit or as a single number. Open and Close start coroutines that
 * play ShopBannerIn or ShopBannerOut and keep IsInTransition true meanwhile; OpenImmediately jumps
 * straight to the end of the in-animation instead. ItemShopProductDisplay owns one instance, sets
 * OpenImmediately and IgnoreInput before Rebuild, and polls IsInTransition while closing.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Shop
{
    [RequireComponent(typeof(UIWidget))]
    public class ItemShopProductTypeBanner : GameBehaviour
    {
        public Action<ItemShopProductTypeBanner> OnTapBannerCallback;

        [SerializeField]
        UIButton bannerButton;
        [SerializeField]
        UIThumbnail thumbnail;
        [SerializeField]
        UILabel itemNameLabel;
        [SerializeField]
        UIWidget posession; 
        [SerializeField]
        UINumber posessionNumber;
        [SerializeField]
        UINumber posessionLimitNumber;
        [SerializeField]
        UILabel slashLabel;
        [SerializeField]
        UINumber posessionNumberWithoutLimit;
        [SerializeField]
        private Collider dragInputHandleCollision;

        ShopProductType productType = ShopProductType.SoldierCapacity;
        float openDelay = 0f;
        bool openImmediately = false;
        bool ignoreInput = false;
        bool isInTransition = false;

        public ShopProductType ProductType { get { return productType; } set { productType = value; } }
        /// <summary>
        /// Toggles the button's collider directly, which is separate from the isEnabled state that
        /// Rebuild sets from IgnoreInput.
        /// </summary>
        public bool EnableTap { set { bannerButton.GetComponent<Collider>().enabled = value; } get { return bannerButton.GetComponent<Collider>().enabled; } }
        /// <summary>
        /// Setting it adds a UIDragScrollView to the drag collider's object when missing and points
        /// it at the scroll view; with no drag collider the setter does nothing.
        /// </summary>
        public UIScrollView ScrollViewForDragging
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
        /// <summary>
        /// Negative delays are clamped to 0; the delay is only waited out when OpenImmediately is
        /// false.
        /// </summary>
        public float OpenDelay { get { return openDelay; } set { openDelay = Mathf.Max(0f, value); } }
        public bool OpenImmediately { get { return openImmediately; } set { openImmediately = value; } }
        public bool IgnoreInput { get { return ignoreInput; } set { ignoreInput = value; } }
        public bool IsInTransition { get { return isInTransition; } set { isInTransition = value; } }

        // ItemShopProductDisplayのほうから呼び出される
        public void Open()
        {
            // Starting a coroutine on an inactive GameObject fails, so an inactive banner is
            // skipped and IsInTransition stays false.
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
        public void Rebuild()
        {
            // サムネイルの割り当て
            if (thumbnail != null)
            {
                thumbnail.ThumbnailPath = ShopModelUtility.GetCategoryThumbnailPath(productType);
            }
            // アイテム名の指定
            if (itemNameLabel != null)
            {
                itemNameLabel.text = ShopModelUtility.GetCategoryName(productType);
            }
            // バナー保有数の指定
            IInventoryItem relatedInventoryItem = ShopModelUtility.GetRelatedInventoryItem(productType);
            // A category with no related inventory item hides the whole possession widget; one
            // with an item shows it again, because a previous category may have hidden it.
            if (relatedInventoryItem != null)
            {
                if (!posession.gameObject.activeSelf)
                {
                    posession.gameObject.SetActive(true);
                }

                // uint.MaxValue as MaxCount selects the single-number layout; any other value
                // shows a held count against a limit.
                if (relatedInventoryItem.MaxCount != uint.MaxValue)
                {
                    // 今持ってる数の指定
                    if (posessionNumber != null)
                    {
                        // The held count is the number of Character inventory items, while the
                        // limit shown is the related item's Count; the held count turns red once
                        // it exceeds that, e.g. 5 against 4 shows 5 / 4 in red, while 4 against 4
                        // stays white.
                        int inventoryItemCount = (int)InventoryModel.Count(InventoryItemType.Character);
                        posessionNumber.Number = inventoryItemCount;
                        posessionNumber.CountLabel.color =
                            inventoryItemCount > (int)relatedInventoryItem.Count ?
                            GameLabelSetting.FontColor["red"].color : GameLabelSetting.FontColor["white"].color;
                        // 上限
                        posessionLimitNumber.Number = (int)relatedInventoryItem.Count;
                        // 保有数を「3 / 4」的に表示したいので上限なしは隠す
                        NGUITools.SetActive(posessionNumberWithoutLimit.gameObject, false);
                        NGUITools.SetActive(posessionNumber.gameObject, true);
                        NGUITools.SetActive(posessionLimitNumber.gameObject, true);
                        NGUITools.SetActive(slashLabel.gameObject, true);
                    }
                }
                else
                {
                    // 現状、上限がないのは 選択兵士数制限くらい

                    if (posessionNumberWithoutLimit != null)
                    {
                        posessionNumberWithoutLimit.Number = (int)relatedInventoryItem.Count;
                        // 保有数を「現在指揮可能最大兵士数 名」的に表示したいので現在保有数は隠す
                        NGUITools.SetActive(posessionNumberWithoutLimit.gameObject, true);
                        NGUITools.SetActive(posessionNumber.gameObject, false);
                        NGUITools.SetActive(posessionLimitNumber.gameObject, false);
                        NGUITools.SetActive(slashLabel.gameObject, false);
                    }

                }

            }
            else
            {
                posession.gameObject.SetActive(false);
            }
            // ボタンが反応してほしくない時は切る
            if (bannerButton != null)
            {
                // IgnoreInput only reaches the button here, so changing it takes effect on the
                // next Rebuild.
                bannerButton.isEnabled = !IgnoreInput;
            }
        }

        public void SetupUIVisibilityBeforeOpen()
        {
            // Samples the start of the in-animation so the banner waits in its entry pose; the
            // display calls it before running its open sequence.
            GetComponent<Animation>().SampleBegin("ShopBannerIn");
        }

        private IEnumerator OpenTransition()
        {
            isInTransition = true;
            // With OpenImmediately there is no yield, so the coroutine finishes inside
            // StartCoroutine, raising and clearing the flag within the same call, and SampleEnd
            // puts the banner straight into the animation's final pose.
            if (!openImmediately)
            {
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
            }
            else
            {
                GetComponent<Animation>().SampleEnd("ShopBannerIn");
            }
            isInTransition = false;
        }
        private IEnumerator CloseTransition()
        {
            // Close always animates, even for a banner that opened immediately; the display waits
            // on IsInTransition for it to finish.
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
        /// Unlike the product rows, a tap here starts no purchase; it only reports this banner to
        /// the subscriber, if any.
        /// </summary>
        public void OnTap()
        {
            if (OnTapBannerCallback != null)
            {
                OnTapBannerCallback(this);
            }
        }
    }

}
