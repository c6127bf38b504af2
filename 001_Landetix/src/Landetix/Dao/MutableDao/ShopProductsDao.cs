/*
 * Holds the shop product rows as ShopProductsDaoEntry items, with no lookups beyond its base
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class ShopProductsDao : TeldaRel.Transaction.ImmutableDaoBase<ShopProductsDaoEntry>
	{
		public ShopProductsDao(IList list) : base(list) {}
		public ShopProductsDao(IDictionary dict) : base(dict) {}

	}
}
