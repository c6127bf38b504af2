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

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			InternalRating = Convert.ToInt32(dict["internal_rating"]);
			Rating = Convert.ToInt32(dict["rating"]);
			RatingGrade = Convert.ToString(dict["rating_grade"]);
		}
	}
}
