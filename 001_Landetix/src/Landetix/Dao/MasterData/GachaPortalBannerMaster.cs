/*
 * Holds the gacha portal banner rows from a list or a dictionary and adds no query beyond its base
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaPortalBannerMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaPortalBannerMasterEntry>
	{
		public GachaPortalBannerMaster(IList list) : base(list) {}
		public GachaPortalBannerMaster(IDictionary dict) : base(dict) {}

	}
}
