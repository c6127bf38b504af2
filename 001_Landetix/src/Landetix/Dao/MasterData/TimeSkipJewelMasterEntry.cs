/*
 * Reads one time skip jewel row. Minutes is the value FindByMinutes compares, while ParamA and
 * ParamB are only stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TimeSkipJewelMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TimeSkipJewelMasterEntry() {}

		public TimeSkipJewelMasterEntry(IDictionary dict) : base(dict) {}

		public int ParamA { get; private set; }

		public int ParamB { get; private set; }

		public int Minutes { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Minutes is a signed int and is not range-checked; a value below the requested
			// minutes is never picked by FindByMinutes.
			Minutes = Convert.ToInt32(dict["minutes"]);
			ParamA = Convert.ToInt32(dict["param_a"]);
			ParamB = Convert.ToInt32(dict["param_b"]);
		}
	}
}
