/*
 * Wraps the event-to-war-field rows, built from a list or a dictionary, and lets callers look one
 * up either by its event ID or by its scenario ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventNPCWarFieldMaster : TeldaRel.Transaction.ImmutableDaoBase<EventNPCWarFieldMasterEntry>
	{
		public EventNPCWarFieldMaster(IList list) : base(list) {}
		public EventNPCWarFieldMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Passes the base class a predicate on EventID and returns whatever GetFirstMatchedEntry
		/// yields for it.
		/// </summary>
		public EventNPCWarFieldMasterEntry FindByEventID(uint eventID)
		{
			return GetFirstMatchedEntry<EventNPCWarFieldMasterEntry>(e => e.EventID == eventID);
		}

		public EventNPCWarFieldMasterEntry FindByScenarioID(uint scenarioID)
		{
			return GetFirstMatchedEntry<EventNPCWarFieldMasterEntry>(e => e.ScenarioID == scenarioID);
		}

	}
}
