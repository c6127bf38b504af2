using System;
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// The player's one entry (id 1) of ranking scores, a score a ranking key under "scores". The
	/// scores are the very object the entry was read from, so the save data carries them.
	/// </summary>
	public abstract class UserRankingScoreDataEntryBase : TeldaRel.Transaction.DaoEntry, IUserRankingScoreDataEntry
	{
		private IDictionary scores;

		protected UserRankingScoreDataEntryBase() : this(new Hashtable { { "id", 1 } }) {}

		protected UserRankingScoreDataEntryBase(IDictionary dict) : base(dict) {}

		public double GetScore(string key)
		{
			return scores.Contains(key) ? Convert.ToDouble(scores[key]) : 0d;
		}

		public void SetScore(string key, double value)
		{
			scores[key] = value;
		}

		public void RemoveScore(string key)
		{
			scores.Remove(key);
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			scores = dict["scores"] as IDictionary;
			if (scores == null)
			{
				dict["scores"] = scores = new Hashtable();
			}
		}
	}
}
