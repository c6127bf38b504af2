using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PvpListingDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpListingDaoEntry() {}

		public PvpListingDaoEntry(IDictionary dict) : base(dict) {}

		public int OpponentBattleGaugeWeights { get; private set; }

		public int Opponents { get; private set; }

		public int OwnerBattleGaugeWeights { get; private set; }

		public int OwnerRating { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			OpponentBattleGaugeWeights = Convert.ToInt32(dict["opponent_battle_gauge_weights"]);
			Opponents = Convert.ToInt32(dict["opponents"]);
			OwnerBattleGaugeWeights = Convert.ToInt32(dict["owner_battle_gauge_weights"]);
			OwnerRating = Convert.ToInt32(dict["owner_rating"]);
		}
	
		public class OpponentData
		{
			public int InternalRating { get; set; }
			public uint PlayerID { get; set; }
			public int Rating { get; set; }
			public int RatingGrade { get; set; }
		}
	}
}
