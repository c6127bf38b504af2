/*
 * Reads one war field battle BGM row: a war field id, a unit id and a bank name, each converted by
 * key in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldBattleBGMMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldBattleBGMMasterEntry() {}

		public WarFieldBattleBGMMasterEntry(IDictionary dict) : base(dict) {}

		public string BankName { get; private set; }

		public uint UnitID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			BankName = Convert.ToString(dict["bank_name"]);
			// UnitID and WarFieldID are unsigned. A null column becomes 0, and a negative one
			// throws OverflowException.
			UnitID = Convert.ToUInt32(dict["unit_id"]);
		}
	}
}
