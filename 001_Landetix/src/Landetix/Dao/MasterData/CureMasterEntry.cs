/*
 * Maps one cure row, with Timing as an int and Value as a float. Convert.ToSingle accepts integer
 * or decimal input, so a stored 1 and a stored 1.0 both load as 1f.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CureMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CureMasterEntry() {}

		public CureMasterEntry(IDictionary dict) : base(dict) {}

		public int Timing { get; private set; }

		public float Value { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Timing = Convert.ToInt32(dict["timing"]);
			Value = Convert.ToSingle(dict["value"]);
		}
	}
}
