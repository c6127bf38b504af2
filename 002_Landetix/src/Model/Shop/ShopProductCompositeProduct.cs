/*
 * Shop product that bundles several sub-products bought together for gems. Its Description holds a
 * JSON array that is turned into sub-entries and built through ShopModelUtility.GetShopProduct.
 * Availability first checks the sale window, the remaining purchase count and the gem balance,
 * then defers to each sub-product. The remaining count is copied from the entry once and then
 * decremented locally after each purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;
using MiniJSON;

namespace Landetix.Model.Shop
{
	/// <summary>
	/// Rest is owned by this instance after construction: it starts from entry.Rest and changes
	/// only through OnCompletePurchase.
	/// </summary>
	public class ShopProductCompositeProduct : IShopProduct
	{
		/// <summary>
		/// shop_productsマスターのエントリ.
		/// </summary>
		ShopProductsDaoEntry entry;
		
		private List<IShopProduct> listShopProduct;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Shop.ShopProductCompositeProduct"/> class.
		/// </summary>
		/// <param name="inEntry">shop_productsマスターのエントリ.</param>
		public ShopProductCompositeProduct( ShopProductsDaoEntry inEntry )
		{
			entry = inEntry;
			Rest = entry.Rest; 
			
			// Parsed once here, so later changes to the entry are not reflected in ShopProducts.
			listShopProduct = GetShopProductList( entry );
		}
		
		public IList<IShopProduct> ShopProducts
		{
			get{ return listShopProduct; }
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
			get { return (ShopProductType)entry.ProductType; }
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
			// Keyed by the numeric product type, matching the composite branch of
			// ShopModelUtility.GetCategoryThumbnailPath.
			get { return Library.Resource.Path.Shop.CompositeProductIconPath( (uint)ItemType, Library.Resource.Path.Shop.IconType.Mid ); }
		}
		
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string SmallThumbnailPath
		{
			get{ return Library.Resource.Path.Shop.CompositeProductIconPath( (uint)ItemType, Library.Resource.Path.Shop.IconType.Small ); }
		}
		
		/// <summary>
		/// 回数制限のある商品は残りの購入可能回数を表示する.
		/// </summary>
		/// <value>商品/サービスの残り数. 無制限可能な場合はuint.MaxValueが代入されている. 原則Mainland.Library.Const.UnlimitedValueを参照すべし.</value>
		public uint Rest
		{
			get; private set;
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
			// A bundle always counts as a single unit.
			get { return 1; }
		}
		
		/// <summary>
		/// 商品がもつ通貨.
		/// </summary>
		/// <value>商品がもつ通貨.</value>
		public CurrencyID Currency
		{
			get { return CurrencyID.Gem; }
		}
		
		/// <summary>
		/// 購入開始日時.
		/// </summary>
		public long OpenedAt
		{
			get { return entry.OpenedAt; }
		}
		
		/// <summary>
		/// 購入終了日時.
		/// </summary>
		public long ClosedAt
		{
			get { return entry.ClosedAt; }
		}
		
		/// <summary>
		/// ジェムの最大購入数.
		/// </summary>
		public uint LimitCount
		{
			get { return entry.LimitCount; }
		}
		
		public ShopProductAvailability Availability
		{
			// Checks run in a fixed order and the first failure is reported. The order is the sale
			// window, then the remaining count, where Rest is a uint so only 0 fails, then the gem
			// balance against Price, then each sub-product in list order.
			get
			{
				//購入期間でない
				if( CheckPeriod() == false )
				{
					return ShopProductAvailability.OutOfPeriod;
				}
				
				if( Rest <= 0 )
				{
					return ShopProductAvailability.PurchasingCountLimit;
				}
				
				//ジェムが足りない
				InventoryItemGem gem = InventoryModel.Gem();
				if( gem.Count < Price)
				{
					return ShopProductAvailability.NotEnoughGem;
				}
				
				//それ以上購入できない
				foreach( IShopProduct sp in ShopProducts ) 
				{
					// Each sub-product applies its own rules, such as a ticket purchase limit, so
					// the bundle is blocked whenever any part of it could not be bought alone.
					ShopProductAvailability avail = sp.Availability;
					if( avail != ShopProductAvailability.Available )
					{
						return avail;
					}
				}
				
				return ShopProductAvailability.Available;
			}
		}
		
		public void OnCompletePurchase()
		{
			//期間限定商品ならば購入できるごとに購入可能アイテム数を1減らす
			if( Rest != uint.MaxValue )
			{
				// uint.MaxValue marks an unlimited product and is never decremented; otherwise
				// Rest drops by one and is floored at 0, so 3 becomes 2.
				Rest = (uint)Mathf.Max( 0, (int)Rest - 1 );
			}
		}
		
		#endregion
		
		private bool CheckPeriod()
		{
			long now = DateUtil.UnixTimeAsSecs();
			long opened_time = OpenedAt;
			long closed_time = ClosedAt;
			// Inclusive window in Unix seconds, the same rule as
			// ShopModelUtility.IsEnablePeriod(long, long).
			if( opened_time <= now && now <= closed_time )
			{
				return true;
			}
			return false;
		}

		private static List<IShopProduct> GetShopProductList( ShopProductsDaoEntry entry )
		{
			List<IShopProduct> subProducts = new List<IShopProduct>();
			
			// The description is expected to be a JSON array whose elements are objects with
			// optional name, description, price, label, currency_code and amount keys.
			IList jsonList = Json.Deserialize( entry.Description, false ) as IList;

			// Sub-products get synthetic IDs counting up from 10000. The counter advances for
			// every array element, including ones that are not objects, so an ID always reflects
			// its element's position.
			uint id = 10000;
			foreach(var jObj in jsonList)
			{
				IDictionary dic = jObj as IDictionary;
				if( dic != null )
				{
					string name = string.Empty;
					if( dic.Contains("name") )
					{
						name = dic["name"] as string;
					}
					
					string description = string.Empty;
					if( dic.Contains("description") )
					{
						description = dic["description"] as string;
					}
					
					uint price = 0;
					if( dic.Contains("price") )
					{
						price = uint.Parse( dic["price"].ToString() );
					}
					
					uint label = 0;
					if( dic.Contains("label") )
					{
						label = uint.Parse( dic["label"].ToString() );
					}
					
					string currency_code = string.Empty;
					if( dic.Contains("currency_code") )
					{
						currency_code = dic["currency_code"] as string;
					}
					
					// Missing keys default to empty strings, 0 for price and label, and 1 for
					// amount; numeric values are read through ToString and uint.Parse.
					uint amount = 1;
					if( dic.Contains("amount") )
					{
						amount = uint.Parse( dic["amount"].ToString() );
					}
					
					// Price is stored as a uint while the other values are stored as strings.
					IDictionary param = new Dictionary<string, object>();
					param["id"] = id.ToString();
					param["name"] = name;
					param["description"] = description;
					param["price"] = price;
					param["label"] = label.ToString();
					param["currency_code"] = currency_code;
					param["amount"] = amount.ToString();
					
					var subEntry = new ShopProductsDaoEntry( param );
					
					subProducts.Add( ShopModelUtility.GetShopProduct( subEntry ) );
				}
				
				id++;
			}
			return subProducts;

		}
	}
}
