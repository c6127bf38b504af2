/*
 * Records one event drawn for a war-field trigger, along with its trigger group and side. Only the
 * constructors and Init set these fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldEventTriggerLotDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldEventTriggerLotDataEntry() {}

		public UserWarFieldEventTriggerLotDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> The event drawn for a trigger group and side, kept under the event's ID. </summary>
		public UserWarFieldEventTriggerLotDataEntry(uint triggerGroup, uint triggerSide, uint eventID)
		{
			// The entry is keyed by the event, not by the group or side, so the same event drawn
			// for two groups gives two entries with one ID.
			ID = eventID;
			TriggerGroup = triggerGroup;
			TriggerSide = triggerSide;
			EventID = eventID;
		}

		public uint EventID { get; private set; }

		public uint TriggerGroup { get; private set; }

		public uint TriggerSide { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
			TriggerGroup = Convert.ToUInt32(dict["trigger_group"]);
			TriggerSide = Convert.ToUInt32(dict["trigger_side"]);
		}
	}
}
