/*
 * Shows one inventory item's name, owned count and icon in UI widgets. On Start, if autoLoading is
 * still set, it loads the serialized itemID as an evolution material. Callers can call UpdateItem
 * with any item type instead, and doing so turns auto loading off. UpdateItem looks the item up in
 * the player's inventory first and falls back to master data with a count of zero. When neither
 * source has the item, it hides the widgets through SetVisible.
 */
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class InventoryEvolutionMaterial : GameBehaviour
    {
        /// <summary>
        /// Upper bound on the displayed count, so holding 1500 of an item shows "999".
        /// </summary>
        private const uint DISPLAY_MAX_COUNT = 999;

        [SerializeField]
        private int itemID;

        [SerializeField]
        private UILabel itemName;

        [SerializeField]
        private UILabel itemCount;

        [SerializeField]
        private ItemIcon itemIcon;
        
        [SerializeField]
        private ItemIcon.ScaleType scale;

        [SerializeField]
        private bool autoLoading = true;

        private void Start()
        {
            if (autoLoading)
            {
                // Start runs only once, and an earlier UpdateItem call has already cleared
                // autoLoading, so this never overwrites content a caller set.
                UpdateItem(InventoryItemType.EvolutionMaterial, (uint) itemID);
            }
        }

        /// <summary>
        /// 素材アイテムを表示するかどうかを設定
        /// </summary>
        /// <param name="bVisible"></param>
        public void SetVisible(bool bVisible)
        {
            // Hiding only zeroes the labels' alpha and the icon scale; the GameObject stays
            // active.
            float fAlpha = bVisible ? 1f : 0f;

            itemName.alpha = fAlpha;
            itemCount.alpha = fAlpha;

            if (bVisible)
            {
                // Restores the serialized scale type rather than a fixed size, so each instance
                // keeps its configured icon size.
                itemIcon.SetScale(scale);
            }
            else
            {
                itemIcon.SetScale(0f);
            }
        }

        /// <summary>
        /// 表示内容の変更
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="elementID"></param>
        public void UpdateItem(InventoryItemType itemType, uint elementID)
        {
            // Cleared so that a Start which has not yet run will not replace this content with the
            // serialized itemID.
            autoLoading = false;

            // Keeps itemID in step with what is shown; the uint is cast to int for the serialized
            // field.
            itemID = (int) elementID;

            IInventory inventory = InventoryModel.GetInventory(itemType);
            // An unknown item type logs a warning and hides the whole widget instead of showing
            // stale content.
            if (inventory == null)
            {
                Debug.LogWarning(string.Format("could not find InventoryItemType {0} ", itemType));
                SetVisible(false);
                return;
            }

            // Find returns the first inventory entry whose ElementID matches, or null when the
            // player holds none.
            IInventoryItem item = inventory.Items.Find(
                tmp => tmp.ItemData.ElementID == elementID);
            IItem itemData = null;

            if (item != null && item.ItemData != null)
            {
                //指定アイテムがインベントリにある場合
                itemData = item.ItemData;
                itemName.text = item.ItemData.ItemName;
                // Math.Min caps the displayed count at DISPLAY_MAX_COUNT; both operands are uint.
                itemCount.text = Math.Min(DISPLAY_MAX_COUNT, item.Count).ToString();
            }
            else
            {
                //指定アイテムがインベントリにない場合、マスタを検索
                itemData = InventoryDataModel.GetItemData(itemType, elementID);

                // The item is neither owned nor present in master data, so it is hidden the same
                // way as an unknown type.
                if (itemData == null)
                {
                    Debug.LogWarning(string.Format("could not find InventoryItemType {0} with ID {1}", itemType,
                        elementID));
                    SetVisible(false);
                    return;
                }

                itemName.text = itemData.ItemName;
                // The item exists in master data but is not owned, so the count shows as zero.
                itemCount.text = 0.ToString();
            }

            // Both branches leave itemData set, so the icon always matches the name shown above
            // it.
            itemIcon.Initialize(itemData, ItemIcon.ShowType.Opend);
            SetVisible(true);
        }
    }
}
