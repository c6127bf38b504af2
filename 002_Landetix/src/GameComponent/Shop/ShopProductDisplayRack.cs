/*
 * Product shelf for one product type. Rebuild destroys the grid's old banners, takes at most one
 * grid line of products from ShopModel, creates a banner for each one, and repositions the grid
 * before refreshing the info panel. Each banner's purchase-complete event rebuilds the whole shelf
 * for the same type and then runs the delegates set in the inspector. onCreatedBannerCallback lets
 * callers adjust each new banner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Model.Shop;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Inventory;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// ショップ用商品陳列棚
	/// </summary>
	public class ShopProductDisplayRack : GameBehaviour
	{
		[SerializeField]
		private ShopProductBanner prefabShopProductBanner;
		[SerializeField]
		private UIGrid displayGrid;
		[SerializeField]
		private ShopProductDisplayRackInfo productInfo;
		
		// 商品バナー構築直後に呼ばれる。
		public Action<ShopProductBanner> onCreatedBannerCallback;

		
		[SerializeField]
		private List<EventDelegate> onPurchaseTransactionComplete = new List<EventDelegate>();

		public List<ShopProductBanner> Banners
		{
			get
			{
				// Builds a new list on each call; inactive banners, such as ones hidden at their
				// purchase limit, are not included.
				return new List<ShopProductBanner>(base.GetComponentsInChildren<ShopProductBanner>());
			}
		}

		public void Rebuild(ShopProductType productType)
		{
			// DestroyImmediate removes the old children before the grid is repositioned, so they
			// take no slot in the new layout.
			this.ClearGrid(this.displayGrid);
			
			var products = this.GetProducts(productType, this.displayGrid.maxPerLine);

			for (int i = 0; i < products.Count; ++i)
			{
				IShopProduct product = products[i];
				
				GameObject banObj = NGUITools.AddChild(this.displayGrid.gameObject, this.prefabShopProductBanner.gameObject);
				// A zero-padded index prefix, such as "003_", keeps the object names in product
				// order.
				banObj.name = string.Format("{0:000}_{1}", i, banObj.name);
				ShopProductBanner banner = banObj.GetComponent<ShopProductBanner>();
				banner.Product = product;
				// A completed purchase rebuilds the whole shelf, which destroys this banner too;
				// the inspector delegates run after the rebuild.
				banner.PurchaseTransactionCompleteEvent += delegate() {
					this.Rebuild(productType);
					EventDelegate.Execute(this.onPurchaseTransactionComplete);
				};
				if(onCreatedBannerCallback != null)
				{
					onCreatedBannerCallback(banner);
				}
			}
			this.displayGrid.Reposition();
			this.RebuildProductInfo(productType);
		}

		private void RebuildProductInfo(ShopProductType productType)
		{
			if (this.productInfo != null)
			{
				this.productInfo.Rebuild(productType);
			}
		}

		private void ClearGrid(UIGrid grid)
		{
			var childs = grid.GetChildList();

			foreach (Transform t in childs)
			{
				UnityEngine.Object.DestroyImmediate(t.gameObject);
			}
		}

		private List<IShopProduct> GetProducts(ShopProductType productType, int limit)
		{
			var products = ShopModel.GetProducts(productType);
			
			if (products.Count > limit)
			{
				Debug.LogWarning(String.Format("Too many products to show. (type: {0}, num: {1} max: {2})",
				                             productType, products.Count, limit));
			}

			// Example: 12 products with a limit of 8 log a warning and return the first 8.
			return products.GetRange(0, Mathf.Min(limit, products.Count));
		}
	}
}
