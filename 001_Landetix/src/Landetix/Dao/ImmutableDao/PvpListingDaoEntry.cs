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

		/// <summary> The skill gauge weights of the opponents' side. </summary>
		public List<BattleGaugeWeightData> OpponentBattleGaugeWeights { get; private set; }

		public List<OpponentData> Opponents { get; private set; }

		/// <summary> The skill gauge weights of the player's own side. </summary>
		public List<BattleGaugeWeightData> OwnerBattleGaugeWeights { get; private set; }

		/// <summary> The player's own ratings. </summary>
		public OpponentData OwnerRating { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			OpponentBattleGaugeWeights = Rows(dict["opponent_battle_gauge_weights"]).ConvertAll(row => new BattleGaugeWeightData(row));
			Opponents = Rows(dict["opponents"]).ConvertAll(row => new OpponentData(row));
			OwnerBattleGaugeWeights = Rows(dict["owner_battle_gauge_weights"]).ConvertAll(row => new BattleGaugeWeightData(row));
			OwnerRating = new OpponentData((dict["owner_rating"] as IDictionary) ?? new Hashtable());
		}

		private static List<IDictionary> Rows(object list)
		{
			List<IDictionary> rows = new List<IDictionary>();
			foreach (object row in (list as IList) ?? new object[0])
			{
				rows.Add((IDictionary)row);
			}
			return rows;
		}

		public class OpponentData
		{
			public OpponentData(IDictionary dict)
			{
				InternalRating = Convert.ToInt32(dict["internal_rating"]);
				PlayerID = Convert.ToUInt32(dict["player_id"]);
				Rating = Convert.ToInt32(dict["rating"]);
				RatingGrade = Convert.ToString(dict["rating_grade"]);
			}

			public int InternalRating { get; set; }
			public uint PlayerID { get; set; }
			public int Rating { get; set; }
			public string RatingGrade { get; set; }
		}

		/// <summary> How much one skill gauge level weighs in a battle. </summary>
		public class BattleGaugeWeightData
		{
			public BattleGaugeWeightData(IDictionary dict)
			{
				Gauge = Convert.ToInt32(dict["gauge"]);
				Weight = Convert.ToInt32(dict["weight"]);
			}

			public int Gauge { get; private set; }
			public int Weight { get; private set; }

			public BattleGaugeWeightData Clone()
			{
				return (BattleGaugeWeightData)MemberwiseClone();
			}

			/// <summary> The data in the shape its constructor reads, and the saved event data keeps (PvpSkillGaugeWeights). </summary>
			public IDictionary ToDict()
			{
				return new Dictionary<string, object> { { "gauge", Gauge }, { "weight", Weight } };
			}
		}
	}
}
