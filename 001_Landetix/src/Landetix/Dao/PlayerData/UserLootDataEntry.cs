/*
 * Describes one loot drop. It is made by one of four constructors, chosen by source: an enemy
 * unit's slot, a war field event, a reward of a given drop type, or a copy of another entry. Init
 * loads the same fields from server data. DropOrder and Dropped stay settable from outside, while
 * the other fields are fixed once built.
 */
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

		/// <summary> An enemy's drop: lootIDType tells whether lootID is a loot master ID or a captured character's ID. </summary>
		public UserLootDataEntry(uint warFieldEnemyUnitID, byte slotID, uint enemyID, uint lootIDType, uint lootID, bool isBonus)
		{
			// The uint is cast to LootIDType without a check, so only 1 and 2 give named values.
			WarFieldEnemyUnitID = warFieldEnemyUnitID; SlotID = slotID; EnemyID = enemyID; Type = (LootIDType)lootIDType; LootID = lootID; IsBonus = isBonus;
			DropType = LootDropType.Normal;
		}

		/// <summary> A war field event's drop. </summary>
		public UserLootDataEntry(uint warFieldEventID, uint lootID)
		{
			// The enemy unit, slot and enemy fields are left at 0, since this drop comes from an
			// event and not an enemy.
			WarFieldEventID = warFieldEventID; LootID = lootID; Type = LootIDType.Master; DropType = LootDropType.Normal;
		}

		/// <summary> A clear, evaluation or luck reward. </summary>
		public UserLootDataEntry(LootDropType dropType, uint lootID)
		{
			// Only the drop type and loot ID are set; every other field keeps its default.
			DropType = dropType; LootID = lootID; Type = LootIDType.Master;
		}

		/// <summary> A copy, as the chain keeps its loot and gives it back. </summary>
		public UserLootDataEntry(UserLootDataEntry loot)
		{
			// All eleven fields are copied, including ID and Dropped, so the copy matches the
			// original as it was stored.
			ID = loot.ID; DropOrder = loot.DropOrder; DropType = loot.DropType; Dropped = loot.Dropped; EnemyID = loot.EnemyID; IsBonus = loot.IsBonus;
			LootID = loot.LootID; SlotID = loot.SlotID; Type = loot.Type; WarFieldEnemyUnitID = loot.WarFieldEnemyUnitID; WarFieldEventID = loot.WarFieldEventID;
		}

		public uint DropOrder { get; set; }

		public UserLootDataEntry.LootDropType DropType { get; private set; }

		public bool Dropped { get; set; }

		public uint EnemyID { get; private set; }

		public bool IsBonus { get; private set; }

		public uint LootID { get; private set; }

		public byte SlotID { get; private set; }

		public LootIDType Type { get; private set; }

		public uint WarFieldEnemyUnitID { get; private set; }

		public uint WarFieldEventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			DropOrder = Convert.ToUInt32(dict["drop_order"]);
			Dropped = Convert.ToBoolean(dict["dropped"]);
			EnemyID = Convert.ToUInt32(dict["enemy_id"]);
			IsBonus = Convert.ToBoolean(dict["is_bonus"]);
			LootID = Convert.ToUInt32(dict["loot_id"]);
			SlotID = Convert.ToByte(dict["slot_id"]);
			// A missing type converts to 0, which is not a named LootIDType.
			Type = (LootIDType)Convert.ToInt32(dict["type"]);
			DropType = (LootDropType)Convert.ToInt32(dict["drop_type"]);
			WarFieldEnemyUnitID = Convert.ToUInt32(dict["war_field_enemy_unit_id"]);
			WarFieldEventID = Convert.ToUInt32(dict["war_field_event_id"]);
		}
	
		/// <summary>
		/// The members take the values 0 to 7 in declared order, and Init casts stored numbers to
		/// them. Reordering or inserting members therefore changes how saved drops read.
		/// </summary>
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
			/// <summary>
			/// The values start at 1, so a zero or default value names neither kind.
			/// </summary>
			Master = 1,
			Character = 2
		}
	}
}
