/*
 * Holds one war field row of the master data, parsed from a dictionary with snake_case keys into
 * read-only properties. Init reads every column. It builds the Units table keyed by unit ID, and
 * BySide turns the two by-side columns into side-to-value maps. Nullable columns stay null when
 * the row holds null, so that they differ from 0. GetUnit and GetObjectiveAreaIDBySide answer
 * lookups from those maps and give null or 0 for a key that is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldMasterEntry() {}

		public WarFieldMasterEntry(IDictionary dict) : base(dict) {}

		/// <summary> By side, the units that side moves in a turn; a side missing here takes no part. </summary>
		public Dictionary<uint, uint> ActionCountPerTurn { get; private set; }

		public uint ClearReward { get; private set; }

		public uint? Condition { get; private set; }

		public uint Difficulty { get; private set; }

		public uint Energy { get; private set; }

		public uint EvaluationReward { get; private set; }

		public int EventPreLotCount { get; private set; }

		public uint? FirstTimeClearReward { get; private set; }

		public uint? FirstTimeSClearReward { get; private set; }

		public uint HonorPoint1 { get; private set; }

		public uint HonorPoint2 { get; private set; }

		public uint LimitTurn { get; private set; }

		public uint LockWarFieldID { get; private set; }

		public List<uint> LootCandidates { get; private set; }

		public uint? LuckBonusNum { get; private set; }

		public uint LuckBonusReward { get; private set; }

		/// <summary> By side, the area that side aims at. </summary>
		public Dictionary<uint, uint> ObjectiveAreaID { get; private set; }

		public uint? RewardExp { get; private set; }

		public uint RewardMaterial { get; private set; }

		public uint RewardMoney { get; private set; }

		public uint ScenarioID { get; private set; }

		public uint ScenarioOpeningID { get; private set; }

		public uint? SpecialEffect { get; private set; }

		public uint TerrainID { get; private set; }

		public string Title { get; private set; }

		public uint UserUnitMax { get; private set; }

		public uint? WarFieldTicketNum { get; private set; }

		public byte Weather { get; private set; }

		public uint WinCondition { get; private set; }

		public string WinConditionText { get; private set; }

		/// <summary>
		/// Looks the side up in ObjectiveAreaID; a side with no entry gives 0, e.g. with {1: 40}
		/// side 2 gives 0.
		/// </summary>
		public uint GetObjectiveAreaIDBySide(uint side)
		{
			uint areaID;
			return ObjectiveAreaID.TryGetValue(side, out areaID) ? areaID : 0;
		}

		/// <summary>
		/// Gives null both for an unknown unit ID and when Units has not been built because Init
		/// has not run.
		/// </summary>
		public WarFieldMasterEntry.Unit GetUnit(byte unitID)
		{
			Unit unit;
			return Units != null && Units.TryGetValue(unitID, out unit) ? unit : null;
		}

		public Dictionary<byte, Unit> Units { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Units = new Dictionary<byte, Unit>();
			// A units column that is not a list leaves Units empty rather than null.
			if (dict["units"] is IList)
			{
				foreach (IDictionary unit in (IList)dict["units"])
				{
					// Each item needs unit_id and area_id. A later item with the same unit_id
					// replaces an earlier one, and a unit_id over 255 makes Convert.ToByte throw.
					Units[Convert.ToByte(unit["unit_id"])] = new Unit { AreaID = Convert.ToUInt32(unit["area_id"]) };
				}
			}
			ActionCountPerTurn = BySide(dict["action_count_per_turn"]);
			ClearReward = Convert.ToUInt32(dict["clear_reward"]);
			// Nullable columns keep null as null. Convert would otherwise turn null into 0, so a
			// row with 0 and a row with no value would look alike.
			Condition = dict["condition"] == null ? (uint?)null : Convert.ToUInt32(dict["condition"]);
			Difficulty = Convert.ToUInt32(dict["difficulty"]);
			Energy = Convert.ToUInt32(dict["energy"]);
			EvaluationReward = Convert.ToUInt32(dict["evaluation_reward"]);
			EventPreLotCount = Convert.ToInt32(dict["event_pre_lot_count"]);
			FirstTimeClearReward = dict["first_time_clear_reward"] == null ? (uint?)null : Convert.ToUInt32(dict["first_time_clear_reward"]);
			FirstTimeSClearReward = dict["first_time_s_clear_reward"] == null ? (uint?)null : Convert.ToUInt32(dict["first_time_s_clear_reward"]);
			HonorPoint1 = Convert.ToUInt32(dict["honor_point1"]);
			HonorPoint2 = Convert.ToUInt32(dict["honor_point2"]);
			LimitTurn = Convert.ToUInt32(dict["limit_turn"]);
			LockWarFieldID = Convert.ToUInt32(dict["lock_war_field_id"]);
			LootCandidates = IDs(dict["loot_candidates"]);
			LuckBonusNum = dict["luck_bonus_num"] == null ? (uint?)null : Convert.ToUInt32(dict["luck_bonus_num"]);
			LuckBonusReward = Convert.ToUInt32(dict["luck_bonus_reward"]);
			ObjectiveAreaID = BySide(dict["objective_area_id"]);
			RewardExp = dict["reward_exp"] == null ? (uint?)null : Convert.ToUInt32(dict["reward_exp"]);
			RewardMaterial = Convert.ToUInt32(dict["reward_material"]);
			RewardMoney = Convert.ToUInt32(dict["reward_money"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			ScenarioOpeningID = Convert.ToUInt32(dict["scenario_opening_id"]);
			SpecialEffect = dict["special_effect"] == null ? (uint?)null : Convert.ToUInt32(dict["special_effect"]);
			TerrainID = Convert.ToUInt32(dict["terrain_id"]);
			Title = Convert.ToString(dict["title"]);
			UserUnitMax = Convert.ToUInt32(dict["user_unit_max"]);
			WarFieldTicketNum = dict["war_field_ticket_num"] == null ? (uint?)null : Convert.ToUInt32(dict["war_field_ticket_num"]);
			Weather = Convert.ToByte(dict["weather"]);
			WinCondition = Convert.ToUInt32(dict["win_condition"]);
			WinConditionText = Convert.ToString(dict["win_condition_text"]);
		}
	
		/// <summary>
		/// Turns a by-side column into a map from side to value. Keys may be of any type Convert
		/// can read, so a parsed object such as {"1": 3, "2": 2} becomes {1: 3, 2: 2}.
		/// </summary>
		private static Dictionary<uint, uint> BySide(object column)
		{
			Dictionary<uint, uint> bySide = new Dictionary<uint, uint>();
			// Anything that is not a dictionary, null included, is read as an empty one, so the
			// property is never null after Init.
			foreach (DictionaryEntry side in (column as IDictionary) ?? new Hashtable())
			{
				bySide[Convert.ToUInt32(side.Key)] = Convert.ToUInt32(side.Value);
			}
			return bySide;
		}

		/// <summary>
		/// One placed unit of the war field; only its area is read from the row.
		/// </summary>
		public class Unit
		{
			public uint AreaID { get; set; }
		}
	}
}
