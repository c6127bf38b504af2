/*
 * Holds ShopProductDiscountMasterEntry rows in an ImmutableDaoBase, filled by the base
 * constructors from either an IList or an IDictionary, and adds no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductDiscountMaster : TeldaRel.Transaction.ImmutableDaoBase<ShopProductDiscountMasterEntry>
	{
		public ShopProductDiscountMaster(IList list) : base(list) {}
		public ShopProductDiscountMaster(IDictionary dict) : base(dict) {}

	}
}
