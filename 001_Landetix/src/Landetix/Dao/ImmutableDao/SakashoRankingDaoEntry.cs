using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	/// <summary> A ranking of the server: when it opens and when its competition closes, in seconds. </summary>
	public class SakashoRankingDaoEntry : TeldaRel.Transaction.DaoEntry, ISakashoRanking
	{
		public SakashoRankingDaoEntry() {}

		public SakashoRankingDaoEntry(IDictionary dict) : base(dict) {}

		public long OpenedAt { get; private set; }

		public long CompetitionClosedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			CompetitionClosedAt = Convert.ToInt64(dict["competition_closed_at"]);
		}
	}
}
