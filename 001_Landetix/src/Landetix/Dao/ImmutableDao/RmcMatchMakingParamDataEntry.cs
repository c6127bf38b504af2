/*
 * Reads one row that gives a float min and max for a pair of grade and spot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcMatchMakingParamDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcMatchMakingParamDataEntry() {}

		public RmcMatchMakingParamDataEntry(IDictionary dict) : base(dict) {}

		public float Max { get; private set; }

		public float Min { get; private set; }

		public uint Spot { get; private set; }

		public uint Grade { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			// ToSingle narrows the decoded number, so a double such as 0.1 is stored as the
			// nearest float. Init does not check that min is below max.
			Max = Convert.ToSingle(dict["max"]);
			Min = Convert.ToSingle(dict["min"]);
			Spot = Convert.ToUInt32(dict["spot"]);
		}
	}
}
