/*
 * Tracks the player's progress in one NPC war field scenario: current area and war field, battle
 * and clear counts, and flags, all loaded by Init. ProgressMap adds a saved place for each range.
 * It is written only through SetCurrentProgressMap and read through the GetCurrent and
 * IsRangeCleared methods. All of those go through GetProgress, so any range or key that was never
 * saved reads as 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserNPCWarFieldDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserNPCWarFieldDataEntry() {}

		public UserNPCWarFieldDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// ID and ScenarioID both take the scenario, so the entry's key and FindByScenarioID agree.
		/// </summary>
		public UserNPCWarFieldDataEntry(uint scenarioID) { ID = scenarioID; ScenarioID = scenarioID; }

		public uint AreaID { get; set; }

		public int BattleLoseFlag { get; set; }

		/// <summary> Battles tried in the current area since it was last cleared. </summary>
		public int TryCount { get; set; }

		public long CreatedAt { get; private set; }

		public bool IsSkipBattle { get; set; }

		public int LoopMapClearCount { get; set; }

		public uint NextAreaNum { get; private set; }

		public uint PageView { get; set; }

		public uint TotalBattleCount { get; set; }

		public uint TotalClearArea { get; set; }

		public bool TutorialFinished { get; private set; }

		public uint WarFieldID { get; set; }

		/// <summary>
		/// The saved place in each range: "WarFieldID", "AreaID", "TotalClearCount" and "IsCleared"
		/// (1 when the range's last map is cleared).
		/// </summary>
		public Dictionary<uint, Dictionary<string, uint>> ProgressMap { get; private set; } = new Dictionary<uint, Dictionary<string, uint>>();

		public uint GetCurrentAreaIDByRange(uint range)
		{
			return GetProgress(range, "AreaID");
		}

		public uint GetCurrentClearCountByRange(uint range)
		{
			return GetProgress(range, "TotalClearCount");
		}

		public uint GetCurrentWarFieldIDByRange(uint range)
		{
			return GetProgress(range, "WarFieldID");
		}

		/// <summary> The range's saved place; null when the range has none. </summary>
		public Dictionary<string, uint> GetProgressByRange(uint range)
		{
			Dictionary<string, uint> progress;
			// TryGetValue keeps a range that was never saved from throwing; the caller gets null
			// instead.
			return ProgressMap.TryGetValue(range, out progress) ? progress : null;
		}

		public bool IsRangeCleared(uint range)
		{
			// A range with no saved place reads as 0, so it counts as not cleared.
			return GetProgress(range, "IsCleared") != 0;
		}

		public void SetCurrentProgressMap(uint range, uint warFieldID, uint areaID, uint totalClearCount, uint isCleared)
		{
			// The whole dictionary for the range is replaced rather than updated key by key, so
			// all four keys are always present afterwards.
			ProgressMap[range] = new Dictionary<string, uint>
			{
				{ "WarFieldID", warFieldID },
				{ "AreaID", areaID },
				{ "TotalClearCount", totalClearCount },
				{ "IsCleared", isCleared },
			};
		}

		private uint GetProgress(uint range, string key)
		{
			Dictionary<string, uint> progress = GetProgressByRange(range);
			uint value;
			// Example: with range 2 saved with AreaID 5, GetProgress(2, "AreaID") gives 5, while
			// GetProgress(3, "AreaID") and GetProgress(2, "Other") both give 0.
			return progress != null && progress.TryGetValue(key, out value) ? value : 0;
		}

		public uint ScenarioID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			AreaID = Convert.ToUInt32(dict["area_id"]);
			BattleLoseFlag = Convert.ToInt32(dict["battle_lose_flag"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			IsSkipBattle = Convert.ToBoolean(dict["is_skip_battle"]);
			LoopMapClearCount = Convert.ToInt32(dict["loop_map_clear_count"]);
			NextAreaNum = Convert.ToUInt32(dict["next_area_num"]);
			PageView = Convert.ToUInt32(dict["page_view"]);
			TotalBattleCount = Convert.ToUInt32(dict["total_battle_count"]);
			TotalClearArea = Convert.ToUInt32(dict["total_clear_area"]);
			TutorialFinished = Convert.ToBoolean(dict["tutorial_finished"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			TryCount = Convert.ToInt32(dict["try_count"]);
			// Ranges are added to the existing ProgressMap without clearing it, so ranges absent
			// from dict keep whatever was there before; a missing progress_map adds nothing.
			foreach (DictionaryEntry range in (dict["progress_map"] as IDictionary) ?? new Hashtable())
			{
				Dictionary<string, uint> progress = new Dictionary<string, uint>();
				// Each range's value must be a dictionary with string keys, or the casts throw.
				foreach (DictionaryEntry value in (IDictionary)range.Value)
				{
					progress[(string)value.Key] = Convert.ToUInt32(value.Value);
				}
				ProgressMap[Convert.ToUInt32(range.Key)] = progress;
			}
		}
	}
}
