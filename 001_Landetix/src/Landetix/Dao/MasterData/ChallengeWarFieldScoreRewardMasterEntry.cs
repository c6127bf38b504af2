/*
 * Reads one score reward row for IEvaluationRangeToRewardSetMappingData, with the same four
 * columns as the ranking reward row: group ID, reward set ID and an evaluation range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldScoreRewardMasterEntry : TeldaRel.Transaction.DaoEntry, IEvaluationRangeToRewardSetMappingData
	{
		public ChallengeWarFieldScoreRewardMasterEntry() {}

		public ChallengeWarFieldScoreRewardMasterEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Signed bounds, read as they are; Init sets them without checking that MinEvaluation does
		/// not exceed MaxEvaluation.
		/// </summary>
		public int MinEvaluation { get; private set; }

		public uint RewardSetID { get; private set; }

		public uint GroupID { get; private set; }

		public int MaxEvaluation { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			GroupID = Convert.ToUInt32(dict["group_id"]);
			MinEvaluation = Convert.ToInt32(dict["min_evaluation"]);
			RewardSetID = Convert.ToUInt32(dict["reward_set_id"]);
			MaxEvaluation = Convert.ToInt32(dict["max_evaluation"]);
		}
	}
}
