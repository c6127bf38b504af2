/*
 * Holds one narration clip of a scenario ending: the sound bank and event names, and the start and
 * end times that bound the clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioEndingNarrationMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioEndingNarrationMasterEntry() {}

		public ScenarioEndingNarrationMasterEntry(IDictionary dict) : base(dict) {}

		public string BankName { get; private set; }

		public float EndTime { get; private set; }

		public string EventName { get; private set; }

		public float StartTime { get; private set; }

		public uint ScenarioEndingID { get; private set; }

		/// <summary>
		/// StartTime and EndTime are floats, with no check that start comes before end. A null time
		/// column becomes 0 through Convert.ToSingle, and the bank and event names go through
		/// Convert.ToString.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScenarioEndingID = Convert.ToUInt32(dict["scenario_ending_id"]);
			BankName = Convert.ToString(dict["bank_name"]);
			EndTime = Convert.ToSingle(dict["end_time"]);
			EventName = Convert.ToString(dict["event_name"]);
			StartTime = Convert.ToSingle(dict["start_time"]);
		}
	}
}
