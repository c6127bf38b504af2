/*
 * Per-event result record carrying the event ID and a free-form data dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEventResultDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserEventResultDataEntry() {}

		public UserEventResultDataEntry(IDictionary dict) : base(dict) {}

		public Dictionary<string, object> Data { get; set; }

		public int EventID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			// Data is whatever Read returns for the raw value, with none of the direct cast or
			// empty-dictionary fallback used in UserEventDataEntry.
			Data = Read<Dictionary<string, object>>(dict["data"]);
		}
	}
}
