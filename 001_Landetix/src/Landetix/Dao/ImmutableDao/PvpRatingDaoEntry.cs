using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PvpRatingDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpRatingDaoEntry() {}

		public PvpRatingDaoEntry(IDictionary dict) : base(dict) {}

		public int InternalRating { get; private set; }

		public int Rating { get; private set; }

		public string RatingGrade { get; private set; }

		/// <summary> The opponent's internal rating after the battle (a battle result's answer only). </summary>
		public int OpponentInternalRating { get; private set; }

		/// <summary> How much the opponent's rating moved; null when the answer leaves it out. </summary>
		public int? OpponentDeltaRating { get; private set; }

		/// <summary> The highest rating the gauge shows; null when the answer leaves it out. </summary>
		public int? DispMaximumRating { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			InternalRating = Convert.ToInt32(dict["internal_rating"]);
			Rating = Convert.ToInt32(dict["rating"]);
			RatingGrade = Convert.ToString(dict["rating_grade"]);
			OpponentInternalRating = Convert.ToInt32(dict["opponent_internal_rating"]);
			OpponentDeltaRating = dict["opponent_delta_rating"] == null ? (int?)null : Convert.ToInt32(dict["opponent_delta_rating"]);
			DispMaximumRating = dict["disp_maximum_rating"] == null ? (int?)null : Convert.ToInt32(dict["disp_maximum_rating"]);
		}
	}
}
