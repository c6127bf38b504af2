/*
 * Reads one row that ties an abnormal_state_id to an unsigned value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateToleranceMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AbnormalStateToleranceMasterEntry() {}

		public AbnormalStateToleranceMasterEntry(IDictionary dict) : base(dict) {}

		public uint AbnormalStateID { get; private set; }

		public uint Value { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Both values use ToUInt32, so a negative number throws OverflowException. Fractions
			// round to even: 7.5 becomes 8 and 6.5 becomes 6.
			AbnormalStateID = Convert.ToUInt32(dict["abnormal_state_id"]);
			Value = Convert.ToUInt32(dict["value"]);
		}
	}
}
