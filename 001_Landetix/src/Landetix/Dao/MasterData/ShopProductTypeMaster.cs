/*
 * Holds ShopProductTypeMasterEntry rows in an ImmutableDaoBase, filled from an IList or an
 * IDictionary, with no added lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductTypeMaster : TeldaRel.Transaction.ImmutableDaoBase<ShopProductTypeMasterEntry>
	{
		public ShopProductTypeMaster(IList list) : base(list) {}
		public ShopProductTypeMaster(IDictionary dict) : base(dict) {}

	}
}
