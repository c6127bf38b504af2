/*
 * Wraps the rank match reward rows in the immutable base table. It adds no lookups of its own, so
 * callers use only the base class's queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMatchRewardMasterEntry>
	{
		public RankMatchRewardMaster(IList list) : base(list) {}
		public RankMatchRewardMaster(IDictionary dict) : base(dict) {}

	}
}
