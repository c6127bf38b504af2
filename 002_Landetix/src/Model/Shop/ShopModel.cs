/*
 * Keeps a static cache of shop products grouped by ShopProductType, built from ShopProductsDao in
 * HeapManager. UpdateProductList clears and refills the cache: it wraps each DAO entry via
 * ShopModelUtility.GetShopProduct and files it under its type. It then sorts four categories by
 * ascending price. GetProducts returns or creates a category list, and GetProduct searches all
 * categories by ID. Both read whatever the last UpdateProductList left, and the cache is empty
 * before the first call.
 */
using System;
using System.Collections.Generic;
using Landetix;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using UnityEngine;
using Landetix.Model.Inventory;
using Landetix.Dao.MutableDao;

namespace Landetix.Model.Shop
{
/// <summary>
/// ショップに関連するゲーム内情報
/// </summary>
public class ShopModel
{
	/// <summary>
	/// Fallback currency code used by ShopProductGem when an entry has none.
	/// </summary>
	public const string JapanCurrencyCode = "JPY";

	/// <summary>
	/// Shared by all callers and rebuilt in place by UpdateProductList.
	/// </summary>
	private static Dictionary<ShopProductType, List<IShopProduct>> shopProducts = new Dictionary<ShopProductType, List<IShopProduct>>();

	/// <summary>
	/// ショップ商品リストアップ
	/// </summary>
	public static void UpdateProductList()
	{
		// The cache is cleared before the DAO check, so a missing DAO leaves it empty when the
		// exception below is thrown.
		shopProducts.Clear();
		
		ShopProductsDao shopProductsDao = HeapManager.Get(typeof(ShopProductsDao).ToString()) as ShopProductsDao;
		if( shopProductsDao == null ) throw new Exception("ShopProductsDao hasn't created yet.");
		
		List<ShopProductsDaoEntry> shopAllProducts = shopProductsDao.Entries<ShopProductsDaoEntry>();
		foreach( ShopProductsDaoEntry entry in shopAllProducts )
		{
			// Entry types not listed here, and not accepted by IsCompositeProduct below, are left
			// out of the cache.
			switch ( (ShopProductType)entry.ProductType )
			{
				case ShopProductType.Gem:
						// GetProducts creates the list on first use, so only categories that have
						// at least one entry get a dictionary key here.
						List<IShopProduct> gemList = GetProducts(ShopProductType.Gem);
						gemList.Add(ShopModelUtility.GetShopProduct(entry));
					break;
					
				case ShopProductType.SoldierCapacity:
						List<IShopProduct> sl = GetProducts(ShopProductType.SoldierCapacity);
						sl.Add(ShopModelUtility.GetShopProduct(entry));
					break;
					
				case ShopProductType.EquipmentItemCapacity:
						List<IShopProduct> el = GetProducts(ShopProductType.EquipmentItemCapacity);
						el.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.StaminaRecovery:
						List<IShopProduct> sr = GetProducts(ShopProductType.StaminaRecovery);
						sr.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.Takumi_01:
				case ShopProductType.Takumi_02:
				case ShopProductType.Takumi_03:
				case ShopProductType.Takumi_04:
				case ShopProductType.Takumi_05:
						// Each Takumi type keeps its own list, keyed by the entry's own type.
						List<IShopProduct> tl = GetProducts((ShopProductType)entry.ProductType);
						tl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.CompleteConstruction:
						List<IShopProduct> cl = GetProducts(ShopProductType.CompleteConstruction);
						cl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.RecoverEmptyLife:
						List<IShopProduct> esl = GetProducts(ShopProductType.RecoverEmptyLife);
						esl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.ExtendRound:
						List<IShopProduct> erl = GetProducts(ShopProductType.ExtendRound);
						erl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.RecoverBattlePower:
						List<IShopProduct> rbpr = GetProducts(ShopProductType.RecoverBattlePower);
						rbpr.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.WarFieldTicket:
						List<IShopProduct> wftl = GetProducts(ShopProductType.WarFieldTicket);
						wftl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.GachaTicket3:
				case ShopProductType.GachaTicket4:
				case ShopProductType.GachaTicket5:
				case ShopProductType.GachaTicket6:
				case ShopProductType.GachaTicket7:
						// Gacha tickets are filed under the type that GetGachaTicketProductType
						// maps the raw value to, not under the cast value itself.
						List<IShopProduct> ssgtl = GetProducts(ShopModelUtility.GetGachaTicketProductType(entry.ProductType));
						ssgtl.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				case ShopProductType.EnterChallengeWarField:
						List<IShopProduct> eclf = GetProducts(ShopProductType.EnterChallengeWarField);
						eclf.Add(ShopModelUtility.GetShopProduct(entry));
					break;

				default:
						break;
			}

			// Runs for every entry after the switch, filing types that IsCompositeProduct accepts
			// under their own type.
			if( ShopModelUtility.IsCompositeProduct( (ShopProductType)entry.ProductType ) )
			{
				List<IShopProduct> ol = GetProducts((ShopProductType)entry.ProductType);
				ol.Add(ShopModelUtility.GetShopProduct(entry));
			}
		}
		
		// 価格昇順でソートしておく.
		List<IShopProduct> listGem = null;
		// Only Gem, SoldierCapacity, RecoverBattlePower and WarFieldTicket are sorted. Other lists
		// keep DAO order, and List.Sort does not keep the order of equal prices.
		if( shopProducts.TryGetValue( ShopProductType.Gem, out listGem ) )
		{
			listGem.Sort(
				delegate( IShopProduct a, IShopProduct b )
				{
					return a.Price.CompareTo( b.Price );
				}
			);
		}
		List<IShopProduct> listCharacterCapacity = null;
		if( shopProducts.TryGetValue( ShopProductType.SoldierCapacity, out listCharacterCapacity ) )
		{
			listCharacterCapacity.Sort(
				delegate( IShopProduct a, IShopProduct b )
				{
					return a.Price.CompareTo( b.Price );
				}
			);
		}
		List<IShopProduct> listBattlePowerRecoverItem = null;
		if( shopProducts.TryGetValue( ShopProductType.RecoverBattlePower, out listBattlePowerRecoverItem ) )
		{
			listBattlePowerRecoverItem.Sort(
				delegate( IShopProduct a, IShopProduct b )
				{
					return a.Price.CompareTo( b.Price );
				}
			);
		}

		List<IShopProduct> listWarFieldTicket = null;
		if( shopProducts.TryGetValue( ShopProductType.WarFieldTicket, out listWarFieldTicket ) )
		{
			listWarFieldTicket.Sort(
				delegate( IShopProduct a, IShopProduct b )
				{
					return a.Price.CompareTo( b.Price );
				}
			);
		}
	}

	/// <summary>
	/// type から商品リスト(List&lt;IShopProduct&gt;)を取得する.
	/// ないときは、作成して返す.
	/// </summary>
	public static List<IShopProduct> GetProducts(ShopProductType inType)
	{
		// Asking for an absent type adds an empty list to the cache, so later lookups see that
		// key.
		if( !shopProducts.ContainsKey(inType) )
		{
			shopProducts.Add(inType, new List<IShopProduct>());
		}
		
		List<IShopProduct> retProductsList = shopProducts[ inType ];
		return retProductsList;
	}

	/// <summary>
	/// 指定したProductIDの商品インスタンスを検索して返す
	/// </summary>
	/// <returns>商品インスタンス、対象商品がなかった場合はnull</returns>
	/// <param name="productID">商品ID</param>
	public static IShopProduct GetProduct(uint productID)
	{
		IShopProduct shopProduct = null;
		// Returns the first ProductID match across all lists, or null if none has it.
		foreach( List<IShopProduct> productList in shopProducts.Values )
		{
			shopProduct = productList.Find(n => n.ProductID == productID);

			if( shopProduct != null ) break;
		}
		return shopProduct;
	}
}
}
