/*
 * Fills one inventory row from an inventory item and, when the row's buy button is clicked, asks
 * the enclosing CityInventoryItemsPopup to switch to the shop window.
 */
using System;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using UnityEngine;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.City
{
    public class CityInventoryItem : GameBehaviour
    {
		private IInventoryItem item = null;
		
		[SerializeField]
		private UIThumbnail thumbnail;

		[SerializeField]
		private UILabel itemName;

		[SerializeField]
        private UINumber itemCount;

		public void Initialize(IInventoryItem item)
		{
			this.thumbnail.ThumbnailPath = item.ItemData.ThumbnailImagePath;
			this.itemName.text = item.ItemData.ItemName;
			this.itemCount.SetNumber((int)item.Count, false);
		}
		
		public void OnClickBuyButton()
		{
			// The popup is found by walking up the transform hierarchy, so this only works for
			// rows created under it, as AddInventoryItemPanel does.
			CityInventoryItemsPopup popup =
				this.GetComponentInParent<CityInventoryItemsPopup>();
			if (popup == null)
			{
				Debug.LogWarning("CityInventoryItemsPopup can not be found.");
				return;
			}

			popup.SwitchToShopWindow();
		}
	}
}
