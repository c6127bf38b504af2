/*
 * Holds one PvP event definition: its event ID, title, an optional scenario ID, and the
 * available_black_list column kept as a raw int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventMasterEntry() {}

		public PvpEventMasterEntry(IDictionary dict) : base(dict) {}

		public int AvailableBlackList { get; private set; }

		public uint EventID { get; private set; }

		public string Title { get; private set; }

		public uint? ScenarioID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// The explicit null test keeps a missing scenario as null. Convert alone would turn
			// null into 0, which could not be told apart from a real ID of 0.
			ScenarioID = dict["scenario_id"] == null ? (uint?)null : Convert.ToUInt32(dict["scenario_id"]);
			AvailableBlackList = Convert.ToInt32(dict["available_black_list"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
			Title = Convert.ToString(dict["title"]);
		}
	}
}
