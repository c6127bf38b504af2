/*
 * Reads one reward-set row that links a reward_set_id to a gift master id and a grade change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcRewardSetsDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcRewardSetsDataEntry() {}

		public RmcRewardSetsDataEntry(IDictionary dict) : base(dict) {}

		public uint GiftMasterID { get; private set; }

		public int GradeChange { get; private set; }

		public int RewardSetID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			RewardSetID = Convert.ToInt32(dict["reward_set_id"]);
			GiftMasterID = Convert.ToUInt32(dict["gift_master_id"]);
			// GradeChange is signed, so a row can carry a negative change such as -1.
			// gift_master_id must be non-negative, or ToUInt32 throws.
			GradeChange = Convert.ToInt32(dict["grade_change"]);
		}
	}
}
