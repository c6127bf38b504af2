/*
 * Per-event record that pairs the event ID with a free-form data dictionary. Init keeps data as it
 * is when it is already a Dictionary<string, object>, otherwise converts it with Read, and falls
 * back to an empty dictionary, so Data is never null after Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEventDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserEventDataEntry() {}

		public UserEventDataEntry(IDictionary dict) : base(dict) {}

		public Dictionary<string, object> Data { get; set; }

		public int EventID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			// Saved data comes back as Hashtables and ArrayLists; its readers take MiniJSON's shape.
			Data = (dict["data"] as Dictionary<string, object>) ?? Read<Dictionary<string, object>>(dict["data"]) ?? new Dictionary<string, object>();
		}
	}
}
