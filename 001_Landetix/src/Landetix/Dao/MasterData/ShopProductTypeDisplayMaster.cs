/*
 * Holds ShopProductTypeDisplayMasterEntry rows in an ImmutableDaoBase built from an IList or an
 * IDictionary. It defines no lookups of its own, so callers use the inherited ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductTypeDisplayMaster : TeldaRel.Transaction.ImmutableDaoBase<ShopProductTypeDisplayMasterEntry>
	{
		public ShopProductTypeDisplayMaster(IList list) : base(list) {}
		public ShopProductTypeDisplayMaster(IDictionary dict) : base(dict) {}

	}
}
