/*
 * Links one rank match event ID to a scenario ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchEventMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public RankMatchEventMasterEntry() {}

		public RankMatchEventMasterEntry(IDictionary dict) : base(dict) {}

		public uint EventID { get; private set; }

		public uint ScenarioID { get; private set; }

		/// <summary>
		/// ScenarioID is not nullable here, so a null scenario_id becomes 0 instead of null, as it
		/// would in the PvP event row.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			EventID = Convert.ToUInt32(dict["event_id"]);
		}
	}
}
