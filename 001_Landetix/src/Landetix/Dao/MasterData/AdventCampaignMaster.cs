/*
 * Typed collection of AdventCampaignMasterEntry rows. Both constructors only forward their
 * argument to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AdventCampaignMaster : TeldaRel.Transaction.ImmutableDaoBase<AdventCampaignMasterEntry>
	{
		public AdventCampaignMaster(IList list) : base(list) {}
		public AdventCampaignMaster(IDictionary dict) : base(dict) {}

	}
}
