/*
 * Reads one trophy row into read-only properties: an evaluation, an event id and scheme, an image
 * number, a trophy type, and a year and month kept as two separate ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TrophyMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TrophyMasterEntry() {}

		public TrophyMasterEntry(IDictionary dict) : base(dict) {}

		public int Evaluation { get; private set; }

		public int EventID { get; private set; }

		public uint EventScheme { get; private set; }

		public int Image { get; private set; }

		public int Month { get; private set; }

		public int TrophyType { get; private set; }

		public int Year { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Evaluation = Convert.ToInt32(dict["evaluation"]);
			// EventID is signed and EventScheme is unsigned, so a negative event_id loads but a
			// negative event_scheme throws OverflowException.
			EventID = Convert.ToInt32(dict["event_id"]);
			EventScheme = Convert.ToUInt32(dict["event_scheme"]);
			Image = Convert.ToInt32(dict["image"]);
			// Month and Year are plain ints with no range check, so a month of 13 loads as given.
			Month = Convert.ToInt32(dict["month"]);
			TrophyType = Convert.ToInt32(dict["trophy_type"]);
			Year = Convert.ToInt32(dict["year"]);
		}
	}
}
