/*
 * Reads one row that pairs a position and a spot with an integer weight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcDeterminationRivalSpotParamDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcDeterminationRivalSpotParamDataEntry() {}

		public RmcDeterminationRivalSpotParamDataEntry(IDictionary dict) : base(dict) {}

		public uint Spot { get; private set; }

		public int Weight { get; private set; }

		public uint Position { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Position = Convert.ToUInt32(dict["position"]);
			Spot = Convert.ToUInt32(dict["spot"]);
			// Weight is signed, so a negative value converts without error. A negative position or
			// spot makes ToUInt32 throw OverflowException.
			Weight = Convert.ToInt32(dict["weight"]);
		}
	}
}
