/*
 * Holds the featured gacha content rows from a list or a dictionary and adds no query beyond its
 * base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FeaturedGachaContentMaster : TeldaRel.Transaction.ImmutableDaoBase<FeaturedGachaContentMasterEntry>
	{
		public FeaturedGachaContentMaster(IList list) : base(list) {}
		public FeaturedGachaContentMaster(IDictionary dict) : base(dict) {}

	}
}
