using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserLootDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserLootDataEntry() {}

		public UserLootDataEntry(IDictionary dict) : base(dict) {}

		public int DropOrder { get; set; }

		public UserLootDataEntry.LootDropType DropType { get; private set; }

		public bool Dropped { get; set; }

		public uint EnemyID { get; private set; }

		public bool IsBonus { get; private set; }

		public uint LootID { get; private set; }

		public uint SlotID { get; private set; }

		public int Type { get; private set; }

		public uint WarFieldEnemyUnitID { get; private set; }

		public uint WarFieldEventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			DropOrder = Convert.ToInt32(dict["drop_order"]);
			Dropped = Convert.ToBoolean(dict["dropped"]);
			EnemyID = Convert.ToUInt32(dict["enemy_id"]);
			IsBonus = Convert.ToBoolean(dict["is_bonus"]);
			LootID = Convert.ToUInt32(dict["loot_id"]);
			SlotID = Convert.ToUInt32(dict["slot_id"]);
			Type = Convert.ToInt32(dict["type"]);
			WarFieldEnemyUnitID = Convert.ToUInt32(dict["war_field_enemy_unit_id"]);
			WarFieldEventID = Convert.ToUInt32(dict["war_field_event_id"]);
		}
	
		public enum LootDropType
		{
			ClearReward,
			EvaluationReward,
			RareReward,
			LuckReward,
			Normal,
			Clear,
			Evaluation,
			LuckBonus
		}
	
		public enum LootIDType
		{
			Character,
			Master
		}
	}
}
