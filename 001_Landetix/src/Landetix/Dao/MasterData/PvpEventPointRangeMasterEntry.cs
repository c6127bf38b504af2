/*
 * Holds one point range of a PvP event: the minimum point that starts it, its range number and an
 * optional reward point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRangeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventPointRangeMasterEntry() {}

		public PvpEventPointRangeMasterEntry(IDictionary dict) : base(dict) {}

		public int MinPoint { get; private set; }

		public int Range { get; private set; }

		public int? RewardPoint { get; private set; }

		public int EventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			MinPoint = Convert.ToInt32(dict["min_point"]);
			Range = Convert.ToInt32(dict["range"]);
			// RewardPoint stays null when the column is null. A plain Convert.ToInt32 would give
			// 0, so this test keeps a zero reward distinct from no reward.
			RewardPoint = dict["reward_point"] == null ? (int?)null : Convert.ToInt32(dict["reward_point"]);
		}
	}
}
