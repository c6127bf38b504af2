/*
 * Holds one rating reward mapping of a PvP event: the rating grade as text, with the money and
 * point amounts attached to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventRatingRewardMappingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventRatingRewardMappingMasterEntry() {}

		public PvpEventRatingRewardMappingMasterEntry(IDictionary dict) : base(dict) {}

		public int Money { get; private set; }

		public int Point { get; private set; }

		public string RatingGrade { get; private set; }

		public int EventID { get; private set; }

		/// <summary>
		/// RatingGrade stays a raw string with no parsing or validation. Money and Point are signed
		/// ints, and a null in either column becomes 0 through Convert.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			Money = Convert.ToInt32(dict["money"]);
			Point = Convert.ToInt32(dict["point"]);
			RatingGrade = Convert.ToString(dict["rating_grade"]);
		}
	}
}
