/*
 * One banner in the inventory category list. The caller sets ThumbnailPath and CategoryName and
 * then calls Rebuild, which copies them into the thumbnail and the name label, skipping any widget
 * that is not assigned. OnTap forwards the tap to OnTapBannerCallback and passes the banner
 * itself, so one shared handler can tell which category was tapped. Opening is inherited unchanged
 * from the base banner.
 */
using System;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
    /// <summary>
    /// 所持品一覧のカテゴリごとのバナー
    /// </summary>
    [RequireComponent(typeof(UIWidget))]
    public class InventoryCategoryBanner : InventoryBannerBase
    {
        /// <summary>
        /// サムネイルのパス
        /// </summary>
        private string thumbnailPath = string.Empty;

        /// <summary>
        /// カテゴリ名
        /// </summary>
        private string categoryName = string.Empty;

        /// <summary>
        /// バナータップの通知
        /// </summary>
        public Action<InventoryCategoryBanner> OnTapBannerCallback;

        /// <summary>
        /// サムネイル
        /// </summary>
        [SerializeField]
        private UIThumbnail thumbnail;

        /// <summary>
        /// アイテム名
        /// </summary>
        [SerializeField]
        private UILabel itemNameLabel;
        
        /// <summary>
        /// 詳細ボタン
        /// </summary>
        [SerializeField]
        private UIButton detailButton;



        /// <summary>
        /// サムネイルのパス
        /// </summary>
        public string ThumbnailPath
        {
            get
            {
                return thumbnailPath;
            }
            set
            {
                thumbnailPath = value;
            }
        }

        /// <summary>
        /// カテゴリ名
        /// </summary>
        public string CategoryName
        {
            get
            {
                return categoryName;
            }
            set
            {
                categoryName = value;
            }
        }

        /// <summary>
        /// 開き
        /// </summary>
        public override void Open()
        {
            // Adds nothing to the base open transition.
            base.Open();
        }

        /// <summary>
        /// 内容を入れ替える
        /// </summary>
        public override void Rebuild()
        {
            // The setters do not refresh the UI, so Rebuild must be called after changing
            // ThumbnailPath or CategoryName.
            if (thumbnail != null)
            {
                thumbnail.ThumbnailPath = ThumbnailPath;
            }

            if (itemNameLabel != null)
            {
                itemNameLabel.text = categoryName;
            }
        }

        /// <summary>
        /// タップ
        /// </summary>
        public override void OnTap()
        {
            // Without a registered callback, a tap is ignored.
            if (OnTapBannerCallback != null)
            {
                OnTapBannerCallback(this);
            }
        }
    }
}
