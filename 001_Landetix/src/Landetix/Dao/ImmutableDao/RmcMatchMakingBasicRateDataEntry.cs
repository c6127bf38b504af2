/*
 * Reads one row that gives the basic rate for a grade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcMatchMakingBasicRateDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcMatchMakingBasicRateDataEntry() {}

		public RmcMatchMakingBasicRateDataEntry(IDictionary dict) : base(dict) {}

		public uint BasicRate { get; private set; }

		public uint Grade { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			// Both values are unsigned, so a negative grade or basic_rate throws
			// OverflowException. A fractional value such as 2.5 rounds to even and gives 2.
			BasicRate = Convert.ToUInt32(dict["basic_rate"]);
		}
	}
}
