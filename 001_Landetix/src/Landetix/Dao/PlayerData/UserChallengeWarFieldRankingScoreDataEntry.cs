using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingScoreDataEntry : TeldaRel.Transaction.DaoEntry, IUserRankingScoreDataEntry
	{
		/// <summary> The player's one record, which the ranking score reads under the key "1". </summary>
		public UserChallengeWarFieldRankingScoreDataEntry() { ID = 1; }

		public UserChallengeWarFieldRankingScoreDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> The scores by their key; a key never set reads 0. </summary>
		public Dictionary<string, double> Scores { get; private set; } = new Dictionary<string, double>();

		public double GetScore(string key)
		{
			double score;
			return Scores.TryGetValue(key, out score) ? score : 0;
		}

		public void SetScore(string key, double value)
		{
			Scores[key] = value;
		}

		public void RemoveScore(string key)
		{
			Scores.Remove(key);
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
		}
	}
}
