/*
 * Reads one shot row and serves as the base for concrete shot entries. Init takes the required IDs
 * directly and sets the optional part_delay to 0 when it is absent. It copies the optional setting
 * map into a two-level dictionary: a numeric outer key, then the setting name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// A shot of a cut scene: one part playing one action at a play order. "setting" holds the
	/// placement by part ID.
	/// </summary>
	public abstract class CutSceneShotMasterEntryBase : TeldaRel.Transaction.DaoEntry, ICutSceneShotMasterEntry
	{
		protected CutSceneShotMasterEntryBase() {}

		protected CutSceneShotMasterEntryBase(IDictionary dict) : base(dict) {}

		public uint CutSceneID { get; private set; }

		public uint PlayOrder { get; private set; }

		public uint PartID { get; private set; }

		public uint ActionID { get; private set; }

		public uint PartDelay { get; private set; }

		public Dictionary<uint, Dictionary<string, object>> Setting { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CutSceneID = Convert.ToUInt32(dict["cut_scene_id"]);
			PlayOrder = Convert.ToUInt32(dict["play_order"]);
			PartID = Convert.ToUInt32(dict["part_id"]);
			ActionID = Convert.ToUInt32(dict["action_id"]);
			// The Contains check makes the column optional, so a row without part_delay loads with
			// PartDelay 0 instead of going through the indexer.
			PartDelay = dict.Contains("part_delay") ? Convert.ToUInt32(dict["part_delay"]) : 0;
			Setting = new Dictionary<uint, Dictionary<string, object>>();
			// A setting that is present but not a dictionary counts as absent, which leaves
			// Setting empty rather than null.
			IDictionary setting = dict.Contains("setting") ? dict["setting"] as IDictionary : null;
			if (setting != null)
			{
				foreach (DictionaryEntry each in setting)
				{
					var values = new Dictionary<string, object>();
					// Each setting value must itself be a dictionary, or this cast throws
					// InvalidCastException; an outer key that isn't numeric makes Convert.ToUInt32
					// throw.
					foreach (DictionaryEntry value in (IDictionary)each.Value)
					{
						values[value.Key.ToString()] = value.Value;
					}
					Setting[Convert.ToUInt32(each.Key)] = values;
				}
			}
		}
	}
}
