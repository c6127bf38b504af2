/*
 * One event-to-war-field row, filled by Init from the "id", "event_id" and "scenario_id" values of
 * a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventNPCWarFieldMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public EventNPCWarFieldMasterEntry() {}

		public EventNPCWarFieldMasterEntry(IDictionary dict) : base(dict) {}

		public uint EventID { get; private set; }

		public uint ScenarioID { get; private set; }

		public override void Init(IDictionary dict)
		{
			// Convert.ToUInt32 throws on a negative or too-large value, so every ID here must fit
			// the unsigned 32-bit range.
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
		}
	}
}
