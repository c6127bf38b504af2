/*
 * Reads one row of league-making values for a grade: one signed down1 value and three signed up
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcLeagueMakingParamDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcLeagueMakingParamDataEntry() {}

		public RmcLeagueMakingParamDataEntry(IDictionary dict) : base(dict) {}

		public int Down1 { get; private set; }

		public uint Grade { get; private set; }

		public int Up1 { get; private set; }

		public int Up2 { get; private set; }

		public int Up3 { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// down1 and the three up values go through ToInt32 and may be negative. grade goes
			// through ToUInt32, so a negative grade throws OverflowException.
			Down1 = Convert.ToInt32(dict["down1"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			Up1 = Convert.ToInt32(dict["up1"]);
			Up2 = Convert.ToInt32(dict["up2"]);
			Up3 = Convert.ToInt32(dict["up3"]);
		}
	}
}
