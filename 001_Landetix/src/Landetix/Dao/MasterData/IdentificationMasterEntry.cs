/*
 * Holds one row that links an Identification value with two signed period values. Init reads the
 * row from a raw dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class IdentificationMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public IdentificationMasterEntry() {}

		public IdentificationMasterEntry(IDictionary dict) : base(dict) {}

		public int FormativePeriod { get; private set; }

		public Landetix.Dao.MasterData.Identification Identification { get; private set; }

		public int ValidityPeriod { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FormativePeriod = Convert.ToInt32(dict["formative_period"]);
			// identification is converted to unsigned 32-bit before the enum cast, so a negative
			// value throws OverflowException. The two periods are signed and accept negative
			// values.
			Identification = (Landetix.Dao.MasterData.Identification)Convert.ToUInt32(dict["identification"]);
			ValidityPeriod = Convert.ToInt32(dict["validity_period"]);
		}
	}
}
