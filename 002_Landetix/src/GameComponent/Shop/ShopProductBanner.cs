/*
 * Product banner: setting Product fills the thumbnail, name, unit count and price labels and shows
 * or hides the banner by availability. A tap passes the product to a purchase component and runs
 * it. When the purchase finishes, PurchaseTransactionCompleteEvent is raised through that
 * component.
 */
using System;
using UnityEngine;

using Landetix.Model;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Model.Shop;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// ショップ用商品バナー
	/// </summary>
	[RequireComponent(typeof(UIWidget))]
	public class ShopProductBanner : GameBehaviour
	{
		[SerializeField]
		private bool useSmallThumbnail;
		[SerializeField]
		private UIThumbnail			thumbnail;
		[SerializeField]
		private UILabel				commodityNameLabel;
		[SerializeField]
		private UINumber			priceNumber;
		[SerializeField]
		private UILabel				unitSalesLabel;
		[SerializeField]
		private UIWidget			invalidBannerFilter;
		[SerializeField]
		private ShopPurchaseProduct	purchaseTransaction;

		// Events
		public event Action PurchaseTransactionCompleteEvent = () => {};	// 購入処理完了

		private IShopProduct product;

		void Start()
		{
			// The event's delegate list is copied into OnCompleteAction at this point, so only
			// handlers added before Start are forwarded when the purchase completes.
			this.purchaseTransaction.OnCompleteAction += this.PurchaseTransactionCompleteEvent;
		}

		public IShopProduct Product
		{
			get
			{
				return this.product;
			}
			set
			{
				// Assigning a product rebuilds the display at once; assigning null keeps the old
				// display.
				this.product = value;
				this.Rebuild();
			}
		}

		public bool IsVisible
		{
			get { return this.gameObject.activeSelf; }
		}

		public bool IsValid
		{
			// Returns true while the invalid filter is hidden, and also when no filter is assigned.
			get { return this.invalidBannerFilter == null || !this.invalidBannerFilter.gameObject.activeSelf; }
		}

		/// <summary>
		/// Nothing is rebuilt when product is null, so every step below can read product directly.
		/// </summary>
		protected virtual void Rebuild()
		{
			if (this.product == null)
			{
				return;
			}
			
			if (this.thumbnail != null)
			{
				this.thumbnail.ThumbnailPath = this.useSmallThumbnail ? this.product.SmallThumbnailPath : this.product.ThumbnailPath;
			}
			if (this.commodityNameLabel != null)
			{
				commodityNameLabel.text = product.ItemName;
			}
			if (this.unitSalesLabel != null)
			{
				// A name whose numeric part is 10 shows "×10"; a name with no numeric part shows
				// "×1".
				string countString = ShopModelUtility.GetFirstNumericString(product.ItemName);
				this.unitSalesLabel.text = countString != string.Empty ? ("×" + countString) : "×1";
			}
			if (this.priceNumber != null)
			{
				priceNumber.Number = (int)this.product.Price;
			}
			// The banner is only ever deactivated here, never reactivated, so a product that
			// becomes purchasable again needs a new banner.
			if(this.product.Availability == ShopProductAvailability.PurchasingCountLimit)
			{
				// 購入回数上限に到達したらバナーを非表示にする。
				gameObject.SetActive(false);
			}
			if(this.invalidBannerFilter != null)
			{
				// Any availability other than Available shows the filter, which makes IsValid
				// return false.
				this.invalidBannerFilter.gameObject.SetActive(this.product.Availability != ShopProductAvailability.Available);
			}
		}

		public virtual void OnTap()
		{
			if (this.product == null)
			{
				return;
			}

			if (this.purchaseTransaction != null)
			{
				// The purchase component receives the current product just before it runs, so it
				// always sees the product on display.
				this.purchaseTransaction.Product = this.Product;
				this.purchaseTransaction.Run();
			}
		}
	}
}
