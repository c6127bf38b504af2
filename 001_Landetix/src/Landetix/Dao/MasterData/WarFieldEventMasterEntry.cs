/*
 * Reads one war field event row: its war field and areas, turn, trigger group, side, type and
 * weight, its own type, and attached values such as cut scene, extend round, loot, move type,
 * recover ratio and target area. Four columns are nullable: Rate, PreLotGroup, PreLotRate and
 * SpecialType. For these, an absent value stays distinct from 0, while every other scalar becomes
 * 0 when its column is null or missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEventMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldEventMasterEntry() {}

		public WarFieldEventMasterEntry(IDictionary dict) : base(dict) {}

		public uint CutSceneID { get; private set; }

		public uint ExtendRound { get; private set; }

		public uint LootID { get; private set; }

		public uint MoveType { get; private set; }

		public uint OriginEnemyUnitID { get; private set; }

		public uint? PreLotGroup { get; private set; }

		public uint? PreLotRate { get; private set; }

		public uint? Rate { get; private set; }

		public float RecoverRatio { get; private set; }

		public uint? SpecialType { get; private set; }

		public uint TargetAreaID { get; private set; }

		public uint TargetTriggerGroup { get; private set; }

		public uint TriggerGroup { get; private set; }

		public uint TriggerInvalidationGroup { get; private set; }

		public uint TriggerSide { get; private set; }

		public int TriggerType { get; private set; }

		public int TriggerWeight { get; private set; }

		public uint Turn { get; private set; }

		public uint Type { get; private set; }

		public List<uint> WarFieldAreaIDs { get; private set; }

		public uint WarFieldEnemyUnitID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Example: {"rate": null} and a row without rate both give Rate null, while {"rate":
			// 0} gives 0.
			Rate = dict["rate"] == null ? (uint?)null : Convert.ToUInt32(dict["rate"]);
			WarFieldAreaIDs = IDs(dict["war_field_area_i_ds"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			CutSceneID = Convert.ToUInt32(dict["cut_scene_id"]);
			ExtendRound = Convert.ToUInt32(dict["extend_round"]);
			LootID = Convert.ToUInt32(dict["loot_id"]);
			MoveType = Convert.ToUInt32(dict["move_type"]);
			OriginEnemyUnitID = Convert.ToUInt32(dict["origin_enemy_unit_id"]);
			// PreLotGroup and PreLotRate are read independently, so a row may carry one without
			// the other.
			PreLotGroup = dict["pre_lot_group"] == null ? (uint?)null : Convert.ToUInt32(dict["pre_lot_group"]);
			PreLotRate = dict["pre_lot_rate"] == null ? (uint?)null : Convert.ToUInt32(dict["pre_lot_rate"]);
			// RecoverRatio is a float, so a ratio such as 0.25 keeps its fraction; in a uint
			// column, Convert would round 0.25 to 0.
			RecoverRatio = Convert.ToSingle(dict["recover_ratio"]);
			SpecialType = dict["special_type"] == null ? (uint?)null : Convert.ToUInt32(dict["special_type"]);
			TargetAreaID = Convert.ToUInt32(dict["target_area_id"]);
			TargetTriggerGroup = Convert.ToUInt32(dict["target_trigger_group"]);
			TriggerGroup = Convert.ToUInt32(dict["trigger_group"]);
			TriggerInvalidationGroup = Convert.ToUInt32(dict["trigger_invalidation_group"]);
			TriggerSide = Convert.ToUInt32(dict["trigger_side"]);
			// TriggerType and TriggerWeight are signed and accept negatives, whereas the uint
			// trigger columns throw OverflowException on them.
			TriggerType = Convert.ToInt32(dict["trigger_type"]);
			TriggerWeight = Convert.ToInt32(dict["trigger_weight"]);
			Turn = Convert.ToUInt32(dict["turn"]);
			Type = Convert.ToUInt32(dict["type"]);
			WarFieldEnemyUnitID = Convert.ToUInt32(dict["war_field_enemy_unit_id"]);
		}
	}
}
