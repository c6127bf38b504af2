/*
 * Reads one row that holds only an id and an unsigned value. A negative value in the data throws
 * OverflowException during Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateCausingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AbnormalStateCausingMasterEntry() {}

		public AbnormalStateCausingMasterEntry(IDictionary dict) : base(dict) {}

		public uint Value { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Value = Convert.ToUInt32(dict["value"]);
		}
	}
}
