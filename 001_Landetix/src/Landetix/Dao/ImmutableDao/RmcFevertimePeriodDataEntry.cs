/*
 * Reads one period row that holds only its id and 64-bit start and end values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcFevertimePeriodDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcFevertimePeriodDataEntry() {}

		public RmcFevertimePeriodDataEntry(IDictionary dict) : base(dict) {}

		public long End { get; private set; }

		public long Start { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Init keeps both values as read and does not check that start comes before end.
			End = Convert.ToInt64(dict["end"]);
			Start = Convert.ToInt64(dict["start"]);
		}
	}
}
