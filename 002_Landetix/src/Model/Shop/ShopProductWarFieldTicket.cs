/*
 * Shop product for war field tickets bought with gems. The number of tickets one purchase grants
 * is read from the first number in the product name, and falls back to 1 with a warning.
 * Availability first checks that this many tickets still fit under the inventory purchase limit,
 * then checks the gem balance. Count and CountToGet expose the same stored value.
 */
using UnityEngine;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.TransactionObject;


namespace Landetix.Model.Shop
{
	/// <summary>
	/// ショップ商品一覧で使われるデータを格納するクラス.
	/// DBにあるデータ。
	/// </summary>
	public class ShopProductWarFieldTicket : IShopProduct
	{
		/// <summary>
		/// shop_productsマスターのエントリ.
		/// </summary>
		ShopProductsDaoEntry entry;
		
		
		/// <summary>
		/// Tickets granted per purchase; set once in the constructor and exposed through both Count
		/// and CountToGet.
		/// </summary>
		uint countToGet = 0;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Shop.ShopProductWarFieldTicket"/> class.
		/// </summary>
		/// <param name="inEntry">shop_productsマスターのエントリ.</param>
		public ShopProductWarFieldTicket( ShopProductsDaoEntry inEntry )
		{
			entry = inEntry;
			
			int ticketCount = 0;
			
			// Example: a name containing "３" reads as 3 because full-width digits are accepted; a
			// name with no digit logs a warning and uses 1.
			if( ShopModelUtility.GetFirstNumeric( entry.Name, ref ticketCount ) == false )
			{
				Debug.LogWarning("ShopProductWarFieldTicket product name must have at least one numeric substring in the name.");
				ticketCount = 1;
			}
			
			countToGet = ( uint )ticketCount;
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
			get { return ShopProductType.WarFieldTicket; }
		}
		
		/// <summary>
		/// 商品タイプ名.
		/// </summary>
		/// <value>商品タイプ名.</value>
		public string ItemTypeName
		{
			get { return ShopModelUtility.GetCategoryName( ShopProductType.WarFieldTicket ); }
		}
		
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string ThumbnailPath
		{
			get { return Landetix.Library.Resource.Path.Shop.WarFieldTicketIconPath( Library.Resource.Path.Shop.IconType.Mid ); }
		}
		
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string SmallThumbnailPath
		{
			get { return Landetix.Library.Resource.Path.Shop.WarFieldTicketIconPath( Library.Resource.Path.Shop.IconType.Small ); }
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
			get { return countToGet; }
		}
		
		/// <summary>
		/// 商品がもつ通貨.
		/// </summary>
		/// <value>商品がもつ通貨.</value>
		public CurrencyID Currency
		{
			get { return CurrencyID.Gem; }
		}
		
		public uint CountToGet
		{
			get{ return countToGet; }
		}
		
		public ShopProductAvailability Availability
		{
			get
			{
				int rest_num = ShopModelUtility.GetPurchaseRestNumToLimitation( this.ItemType );
				// The headroom is the purchase limit minus the tickets already held. With a limit
				// of 10 and 8 held the headroom is 2, so a 3-ticket product returns
				// PurchasingCountLimit while a 2-ticket one passes to the gem check.
				if( (long)countToGet > rest_num )
				{
					return ShopProductAvailability.PurchasingCountLimit;
				}

				InventoryItemGem gem = InventoryModel.Gem();
				// Exactly Price gems is enough; fewer gives NotEnoughGem.
				if( gem.Count >= Price ){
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
