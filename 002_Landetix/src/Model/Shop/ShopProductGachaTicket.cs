/*
 * Shop product for gacha tickets bought with gems, built from a shop_products entry. The ticket
 * count is taken from the first number in the product name, and falls back to 1 with a warning
 * when the name has no digit. Availability compares that count with the remaining purchase
 * headroom for the ticket's type, then checks the gem balance.
 */
using UnityEngine;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.TransactionObject;


namespace Landetix.Model.Shop
{
	public class ShopProductGachaTicket : IShopProduct
	{
		/// <summary>
		/// shop_productsマスターのエントリ.
		/// </summary>
		ShopProductsDaoEntry entry;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Shop.ShopProductGachaTicket"/> class.
		/// </summary>
		/// <param name="inEntry">shop_productsマスターのエントリ.</param>
		public ShopProductGachaTicket( ShopProductsDaoEntry inEntry )
		{
			entry = inEntry;
			
			int ticketCount = 0;
			// Example: a name containing "10" gives Count 10; a name with no digit logs a warning
			// and gives 1.
			if( ShopModelUtility.GetFirstNumeric( entry.Name, ref ticketCount ) == false )
			{
				Debug.LogWarning("GachaTicket product name must have at least one numeric substring in the name.");
				ticketCount = 1;
			}
			
			Count = ( uint )ticketCount;
		}
		
		#region IShopProduct メンバ
		
		/// <summary>
		/// 商品ID.
		/// </summary>
		/// <value>商品ID.</value>
		public uint ProductID 
		{
			get { return entry.ID; }
		}
		
		/// <summary>
		/// 商品名.
		/// </summary>
		/// <value>商品名.</value>
		public string ItemName
		{
			get { return entry.Name; }
		}
				
		/// <summary>
		/// 商品説明.
		/// </summary>
		/// <value>商品説明.</value>
		public string Description
		{
			get { return entry.Description; }
		}
		
		/// <summary>
		/// 商品タイプ.
		/// </summary>
		/// <value>商品タイプ.</value>
		public ShopProductType ItemType
		{
			// Obtained by passing entry.ProductType to GetGachaTicketProductType, which returns
			// GachaTicket3 for any value outside 3 to 7.
			get { return ShopModelUtility.GetGachaTicketProductType( entry.ProductType ); }
		}
		
		/// <summary>
		/// 商品タイプ名.
		/// </summary>
		/// <value>商品タイプ名.</value>
		public string ItemTypeName
		{
			get { return ShopModelUtility.GetCategoryName( ItemType ); }
		}

		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string ThumbnailPath
		{
			get { return Landetix.Library.Resource.Path.Shop.GachaTicketIconPath( 3, Library.Resource.Path.Shop.IconType.Mid ); }
		}

		
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string SmallThumbnailPath
		{
			get { return Landetix.Library.Resource.Path.Shop.GachaTicketIconPath( 3, Library.Resource.Path.Shop.IconType.Small ); }
		}

		/// <summary>
		/// 回数制限のある商品は残りの購入可能回数を表示する.
		/// </summary>
		/// <value>商品/サービスの残り数. 無制限可能な場合はuint.MaxValueが代入されている. 原則Mainland.Library.Const.UnlimitedValueを参照すべし.</value>
		public uint Rest
		{
			get { return entry.Rest; }
		}
		
		/// <summary>
		/// 商品ごとに設定されている価格.
		/// </summary>
		/// <value>商品ごとに設定されている価格.</value>
		public uint Price
		{
			get { return entry.Price; }
		}
		
		/// <summary>
		/// 性状の個数.
		/// </summary>
		/// <value>性状の個数.</value>
		public uint Count
		{
			get; private set;
		}
		
		/// <summary>
		/// 商品がもつ通貨.
		/// </summary>
		/// <value>商品がもつ通貨.</value>
		public CurrencyID Currency
		{
			get { return CurrencyID.Gem; }
		}
		
		public ShopProductAvailability Availability
		{
			get
			{
				int rest_num = ShopModelUtility.GetPurchaseRestNumToLimitation( this.ItemType );
				// Blocked when the ticket count exceeds the headroom; the comparison is done as
				// long so the uint Count and the int rest compare by value. Count 5 against rest 3
				// gives PurchasingCountLimit.
				if( (long)Count > rest_num )
				{
					return ShopProductAvailability.PurchasingCountLimit;
				}

				InventoryItemGem gem = InventoryModel.Gem();
				// Exactly Price gems is enough.
				if( gem.Count >= Price )
				{
					return ShopProductAvailability.Available;
				}
				return ShopProductAvailability.NotEnoughGem;
			}
		}
		
		public void OnCompletePurchase()
		{
			
		}
		#endregion
		
	}
}
