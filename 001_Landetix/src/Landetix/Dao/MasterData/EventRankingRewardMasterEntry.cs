/*
 * One ranking reward row: an event, a band of ranks given by MinRank and MaxRank, and the reward
 * set it hands out, all read by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventRankingRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public EventRankingRewardMasterEntry() {}

		public EventRankingRewardMasterEntry(IDictionary dict) : base(dict) {}

		public int MaxRank { get; private set; }

		public int MinRank { get; private set; }

		public uint RewardSetID { get; private set; }

		public int EventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			// Both bounds are read as they come; Init never checks that MinRank is at most
			// MaxRank.
			MaxRank = Convert.ToInt32(dict["max_rank"]);
			MinRank = Convert.ToInt32(dict["min_rank"]);
			// RewardSetID is a uint, the type that EventRankingRewardSetMaster.FindAllBySetID
			// takes.
			RewardSetID = Convert.ToUInt32(dict["reward_set_id"]);
		}
	}
}
