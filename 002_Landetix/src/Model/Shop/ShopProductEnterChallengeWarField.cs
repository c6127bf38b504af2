using UnityEngine;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.TransactionObject;


namespace Landetix.Model.Shop
{
	public class ShopProductEnterChallengeWarField : IShopProduct
	{
		/// <summary>
		/// shop_productsマスターのエントリ.
		/// </summary>
		ShopProductsDaoEntry entry;
		/// <summary>
		/// The user model is fetched once at construction.
		/// </summary>
		UserModel user;

		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Shop.ShopProductEnterChallengeWarField"/> class.
		/// </summary>
		/// <param name="inEntry">shop_productsマスターのエントリ.</param>
		public ShopProductEnterChallengeWarField( ShopProductsDaoEntry inEntry )
		{
			entry = inEntry;
			user = ModelFacade.Get<UserModel>();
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
			get { return ShopProductType.EnterChallengeWarField; }
		}
	
		/// <summary>
		/// 商品タイプ名.
		/// </summary>
		/// <value>商品タイプ名.</value>
		public string ItemTypeName
		{
			get { return ShopModelUtility.GetCategoryName( ShopProductType.EnterChallengeWarField ); }
		}
	
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string ThumbnailPath
		{
			get { return string.Empty; }
		}
		
		/// <summary>
		/// ショップ画面で表示するサムネイルオブジェクトへのパス.
		/// </summary>
		/// <value>ショップ画面で表示するサムネイルオブジェクトへのパス.</value>
		public string SmallThumbnailPath
		{
			get { return this.ThumbnailPath; }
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
			get { return 1u; }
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
		/// Challenge entry has no purchase limit or sale period; only the gem balance decides.
		/// </summary>
		public ShopProductAvailability Availability
		{
			get
			{
				InventoryItemGem gem = InventoryModel.Gem();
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
