/*
 * Reads one trophy initialize row: a trophy id and a score, paired with a ranking score key
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TrophyInitializeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TrophyInitializeMasterEntry() {}

		public TrophyInitializeMasterEntry(IDictionary dict) : base(dict) {}

		public int Score { get; private set; }

		public uint TrophyID { get; private set; }

		public string RankingScoreKey { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Unlike the other string columns, this one calls ToString directly. A null
			// ranking_score_key therefore throws NullReferenceException instead of becoming an
			// empty string.
			RankingScoreKey = dict["ranking_score_key"].ToString();
			Score = Convert.ToInt32(dict["score"]);
			TrophyID = Convert.ToUInt32(dict["trophy_id"]);
		}
	}
}
