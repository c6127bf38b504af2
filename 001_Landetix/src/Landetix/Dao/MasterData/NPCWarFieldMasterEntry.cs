/*
 * Holds one war field row: its scenario, range and war field ID, the next war field in the chain,
 * the entry and exit directions, and the last and loop markers. Init reads the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public NPCWarFieldMasterEntry() {}

		public NPCWarFieldMasterEntry(IDictionary dict) : base(dict) {}

		public int IntoMapDir { get; private set; }

		public bool IsLast { get; private set; }

		/// <summary>
		/// IsLastMap and IsLoopMap come from their own keys as unsigned numbers, separate from the
		/// IsLast and IsLoop booleans.
		/// </summary>
		public uint IsLastMap { get; private set; }

		public bool IsLoop { get; private set; }

		public uint IsLoopMap { get; private set; }

		/// <summary>
		/// NPCWarFieldMaster follows this link to tell which war field in a range no other entry
		/// leads to.
		/// </summary>
		public uint NextWarFieldID { get; private set; }

		public int OutOfMapDir { get; private set; }

		public uint Range { get; private set; }

		public uint ScenarioID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// The two direction values are signed, so negative directions are accepted.
			IntoMapDir = Convert.ToInt32(dict["into_map_dir"]);
			IsLast = Convert.ToBoolean(dict["is_last"]);
			IsLastMap = Convert.ToUInt32(dict["is_last_map"]);
			IsLoop = Convert.ToBoolean(dict["is_loop"]);
			IsLoopMap = Convert.ToUInt32(dict["is_loop_map"]);
			NextWarFieldID = Convert.ToUInt32(dict["next_war_field_id"]);
			OutOfMapDir = Convert.ToInt32(dict["out_of_map_dir"]);
			Range = Convert.ToUInt32(dict["range"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
