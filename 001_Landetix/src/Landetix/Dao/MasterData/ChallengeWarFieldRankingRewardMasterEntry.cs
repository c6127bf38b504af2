/*
 * Reads one ranking reward row for IEvaluationRangeToRewardSetMappingData: an unsigned group ID
 * and reward set ID, and a minimum and maximum evaluation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldRankingRewardMasterEntry : TeldaRel.Transaction.DaoEntry, IEvaluationRangeToRewardSetMappingData
	{
		public ChallengeWarFieldRankingRewardMasterEntry() {}

		public ChallengeWarFieldRankingRewardMasterEntry(IDictionary dict) : base(dict) {}

		public uint RewardSetID { get; private set; }

		public uint GroupID { get; private set; }

		/// <summary>
		/// Both evaluation bounds are int, so negative values are read as they are; Init does not
		/// check that MinEvaluation is at most MaxEvaluation.
		/// </summary>
		public int MinEvaluation { get; private set; }

		public int MaxEvaluation { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			GroupID = Convert.ToUInt32(dict["group_id"]);
			RewardSetID = Convert.ToUInt32(dict["reward_set_id"]);
			MinEvaluation = Convert.ToInt32(dict["min_evaluation"]);
			MaxEvaluation = Convert.ToInt32(dict["max_evaluation"]);
		}
	}
}
