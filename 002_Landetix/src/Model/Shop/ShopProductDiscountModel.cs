/*
 * Holds one discount master entry together with the shop products it applies to, exposing the
 * entry's ID and its discount type as typed values. The list passed to the constructor is kept as
 * given, so the field initializer's list is replaced, and ShopProductList hands out that same
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.Dao.MasterData;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	/// <summary>
	/// 割引商品(ジェムやログインボーナスでも使われる)
	/// </summary>
	public class ShopProductDiscountModel 
	{
		ShopProductDiscountMasterEntry shopProductDiscountMasterEntry;
		List<IShopProduct> shopProductList = new List<IShopProduct>();
		
		public ShopProductDiscountModel( ShopProductDiscountMasterEntry shopProductDiscountMasterEntry, List<IShopProduct> shopProductList)
		{
			this.shopProductDiscountMasterEntry = shopProductDiscountMasterEntry;
			this.shopProductList = shopProductList;
		}
		
		public ShopProductDiscountMasterEntry MasterEntry
		{
			get{ return shopProductDiscountMasterEntry; }
		}
		
		public uint ShopProductDiscountID
		{
			get{ return shopProductDiscountMasterEntry.ID; }
		}
		
		public ShopDiscountType DiscountType
		{
			get{ return (ShopDiscountType)shopProductDiscountMasterEntry.ShopDiscountType; }
		}
		
		public IList<IShopProduct> ShopProductList
		{
			get{ return shopProductList; }
		}
	}
}
