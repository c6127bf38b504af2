/*
 * Reads one enemy unit row: its flags, move type, side, area and war field, plus a map from slot
 * number to an Enemy holding an enemy ID and Lv.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyUnitMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldEnemyUnitMasterEntry() {}

		public WarFieldEnemyUnitMasterEntry(IDictionary dict) : base(dict) {}

		public int BossFlg { get; private set; }

		public Dictionary<byte, WarFieldEnemyUnitMasterEntry.Enemy> EnemyMap { get; private set; }

		public int HideFlg { get; private set; }

		public uint MoveType { get; private set; }

		public int RareFlg { get; private set; }

		public uint Side { get; private set; }

		public byte UnitID { get; private set; }

		public uint WarFieldAreaID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BossFlg = Convert.ToInt32(dict["boss_flg"]);
			HideFlg = Convert.ToInt32(dict["hide_flg"]);
			MoveType = Convert.ToUInt32(dict["move_type"]);
			RareFlg = Convert.ToInt32(dict["rare_flg"]);
			Side = Convert.ToUInt32(dict["side"]);
			UnitID = Convert.ToByte(dict["unit_id"]);
			WarFieldAreaID = Convert.ToUInt32(dict["war_field_area_id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			// The unit's enemies by slot: {"1": {"id": 10, "lv": 3}, ...}.
			EnemyMap = new Dictionary<byte, WarFieldEnemyUnitMasterEntry.Enemy>();
			// A missing or non-dictionary enemy_map leaves EnemyMap empty. Slot keys such as "1"
			// are parsed to byte, and a key above 255 throws OverflowException.
			foreach (DictionaryEntry slot in (dict["enemy_map"] as IDictionary) ?? new Hashtable())
			{
				// Each slot value must be a dictionary, or the cast throws InvalidCastException. A
				// missing id or lv inside it becomes 0.
				IDictionary enemy = (IDictionary)slot.Value;
				EnemyMap[Convert.ToByte(slot.Key)] = new Enemy { ID = Convert.ToUInt32(enemy["id"]), Lv = Convert.ToUInt32(enemy["lv"]) };
			}
		}
	
		/// <summary>
		/// Unlike the row properties, Enemy has public setters, so code holding EnemyMap can change
		/// an enemy's ID or Lv after loading.
		/// </summary>
		public class Enemy
		{
			public uint ID { get; set; }
			public uint Lv { get; set; }
		}
	}
}
