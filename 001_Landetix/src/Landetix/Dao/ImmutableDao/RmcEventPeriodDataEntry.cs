/*
 * Reads one period row: start, end and calculate as 64-bit values, plus a day and the term_id the
 * row belongs to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcEventPeriodDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcEventPeriodDataEntry() {}

		public RmcEventPeriodDataEntry(IDictionary dict) : base(dict) {}

		public long Calculate { get; private set; }

		public int Day { get; private set; }

		public long End { get; private set; }

		public long Start { get; private set; }

		public int TermID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Calculate, End and Start use ToInt64, so a value beyond the 32-bit range, such as
			// 5000000000, is kept whole.
			Calculate = Convert.ToInt64(dict["calculate"]);
			Day = Convert.ToInt32(dict["day"]);
			End = Convert.ToInt64(dict["end"]);
			Start = Convert.ToInt64(dict["start"]);
			TermID = Convert.ToInt32(dict["term_id"]);
		}
	}
}
