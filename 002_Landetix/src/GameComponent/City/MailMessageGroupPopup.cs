/*
 * Builds a popup that lists the items received from a group of mail entries, or shows a stamp when
 * nothing was received. Initialize fills a fixed set of horizontal grids row by row, each up to
 * its maxPerLine, and then lays out the rows and the vertical grid that stacks them. MakeItemIcon
 * creates each icon under itemsRoot, and Initialize then moves it into its row. Closing runs
 * OnCloseCallback before the base close, and Start loads the medium popup background from the
 * resource cache.
 */
using UnityEngine;

using System.Collections.Generic;

using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;


namespace Landetix.GameComponent.City {
    public class MailMessageGroupPopup : CityDialogBase {
        public MailMessagePopupOnCloseCallback OnCloseCallback;

        [SerializeField] private UITexture backgroundTexture;
        [SerializeField] private GameObject itemIconPrefab;
        [SerializeField] private GameObject itemsReceivedGO;
        [SerializeField] private GameObject noItemsReceivedGO;
        [SerializeField] private GameObject itemsRoot;
        [SerializeField] private UIGrid itemVerticalGrid;
        [SerializeField] private List<UIGrid> itemHorizontalGrid;


        public void Initialize(List<IItem> itemList, List<int> itemCountList) {
            // Both states are cleared first so that only the one chosen below ends up active.
            this.itemsReceivedGO.SetActive(false);
            this.noItemsReceivedGO.SetActive(false);

            // Show item stamp if item list is empty
            if (itemList == null || itemList.Count == 0) {
                this.noItemsReceivedGO.SetActive(true);
                return;
            }

            // Show the received items
            this.itemsReceivedGO.SetActive(true);
            int currentRowIndex = 0;
            if (currentRowIndex >= this.itemHorizontalGrid.Count) {
                Debug.LogWarning("ItemHorizontalGrid is empty");
            }
            // itemCountList is read at the same index, so it needs a count for every entry of
            // itemList. With maxPerLine 4 and three rows, ten items fill the rows as 4, 4 and 2.
            // With only two rows, the ninth item logs the warning and the last two items are not
            // shown.
            for (int index = 0; index < itemList.Count; ++index) {
                // The row's child count includes the icons moved into it on earlier iterations,
                // and that is how a full row is detected.
                if (this.itemHorizontalGrid[currentRowIndex].GetChildList().size == this.itemHorizontalGrid[currentRowIndex].maxPerLine) {
                    ++currentRowIndex;
                    if (currentRowIndex >= this.itemHorizontalGrid.Count) {
                        Debug.LogWarning(string.Format("ItemHorizontalGrid does not contain enough rows to contain all items. RowCount=[{0}], ItemCount=[{1}]", this.itemHorizontalGrid.Count, itemList.Count));
                        break;
                    }
                }

                MailContentsItemIcon icon = MakeItemIcon(itemList[index], itemCountList[index]);
                icon.transform.parent = this.itemHorizontalGrid[currentRowIndex].transform;
                icon.transform.localScale = Vector3.one;
            }
            // Rows that received icons are laid out and unused rows are deactivated. Only after
            // that is the vertical grid repositioned, so it works from the rows' final state.
            foreach (UIGrid horizontalGrid in this.itemHorizontalGrid) {
                if (horizontalGrid.GetChildList().size > 0) {
                    horizontalGrid.Reposition();
                } else {
                    horizontalGrid.gameObject.SetActive(false);
                }
            }
            this.itemVerticalGrid.Reposition();
        }


        protected override void OnClose() {
            if (OnCloseCallback != null) {
                OnCloseCallback();
            }

            base.OnClose();
        }

        /// <summary>
        /// Creates the icon as a child of itemsRoot on that object's layer, and the caller then
        /// reparents it into a row. Trophy items show their reward name instead of the item name,
        /// and count is cast to uint for the amount.
        /// </summary>
        private MailContentsItemIcon MakeItemIcon(IItem item, int count) {
            GameObject itemIconGO = NGUITools.AddChild(this.itemsRoot.gameObject, this.itemIconPrefab);
            NGUITools.SetLayer(itemIconGO.gameObject, this.itemsRoot.gameObject.layer);
            MailContentsItemIcon itemIcon = itemIconGO.GetComponent<MailContentsItemIcon>();
            itemIcon.SetScale(ItemIcon.ScaleType.Size100);
            itemIcon.Initialize(item, ItemIcon.ShowType.Opend);
            itemIcon.SetName((item is ITrophyItemData) ? ((ITrophyItemData)item).RewardName : item.ItemName);
            itemIcon.SetAmount((uint)count);

            return itemIcon;
        }

        void Start() {
            this.LoadAssets();
        }

        private void LoadAssets() {
            string backgroundTexturePath = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.Medium);
            this.backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(backgroundTexturePath);
        }
    }
}
