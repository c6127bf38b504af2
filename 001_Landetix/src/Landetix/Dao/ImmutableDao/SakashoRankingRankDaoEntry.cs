/*
 * Reads one ranking row, holding a player id, a rank and a score, and exposes it through
 * ISakashoRankingRank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class SakashoRankingRankDaoEntry : TeldaRel.Transaction.DaoEntry, ISakashoRankingRank
	{
		public SakashoRankingRankDaoEntry() {}

		public SakashoRankingRankDaoEntry(IDictionary dict) : base(dict) {}

		public uint PlayerID { get; private set; }

		public int Rank { get; private set; }

		public double Score { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			PlayerID = Convert.ToUInt32(dict["player_id"]);
			Rank = Convert.ToInt32(dict["rank"]);
			// Score keeps full double precision, so a fractional score such as 12.75 survives.
			// Rank goes through ToInt32, which rounds 3.5 to 4.
			Score = Convert.ToDouble(dict["score"]);
		}
	}
}
