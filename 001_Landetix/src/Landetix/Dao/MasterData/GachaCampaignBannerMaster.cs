/*
 * Holds the gacha campaign banner rows from a list or a dictionary and adds no query beyond its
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
	public class GachaCampaignBannerMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaCampaignBannerMasterEntry>
	{
		public GachaCampaignBannerMaster(IList list) : base(list) {}
		public GachaCampaignBannerMaster(IDictionary dict) : base(dict) {}

	}
}
