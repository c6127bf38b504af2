/*
 * Holds one character placement in a scenario ending: the ending and character IDs, a float
 * position and an int depth, each filled from its own column in Init.
 */
using System;
using System.Collections;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// A character standing in a scenario ending, at its place and depth.
	/// </summary>
	public class ScenarioEndingCharacterMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioEndingCharacterMasterEntry() {}

		public ScenarioEndingCharacterMasterEntry(IDictionary dict) : base(dict) {}

		public uint ScenarioEndingID { get; private set; }

		public uint CharacterID { get; private set; }

		public float PosX { get; private set; }

		public float PosY { get; private set; }

		public int Depth { get; private set; }

		/// <summary>
		/// PosX and PosY go through Convert.ToSingle, so double values from the row lose precision
		/// to float. A null in any column becomes 0, which places the character at the origin with
		/// depth 0.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScenarioEndingID = Convert.ToUInt32(dict["scenario_ending_id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			PosX = Convert.ToSingle(dict["pos_x"]);
			PosY = Convert.ToSingle(dict["pos_y"]);
			Depth = Convert.ToInt32(dict["depth"]);
		}
	}
}
