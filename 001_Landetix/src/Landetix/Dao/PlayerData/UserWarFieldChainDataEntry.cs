/*
 * Holds the state of one war-field chain run: counters, the player's characters, enemy units with
 * their members, and skills with their remaining uses. Init reads the flat columns through
 * Convert. It then rebuilds the three lists from nested rows, which may arrive as a list or as
 * JSON text that Rows parses. The nested types are plain holders filled through their
 * constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldChainDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldChainDataEntry() {}

		public UserWarFieldChainDataEntry(IDictionary dict) : base(dict) {}

		public int BattleCount { get; set; }

		public uint ChainCount { get; set; }

		public List<UserWarFieldChainDataEntry.CharacterData> Characters { get; set; }

		public List<UserWarFieldChainDataEntry.EnemyUnitData> EnemyUnits { get; set; }

		public uint InitialScore { get; set; }

		public uint InitialTotalLife { get; set; }

		public byte LastWeather { get; set; }

		public uint RemainingRound { get; set; }

		public ResultType Result { get; set; }

		public List<UserWarFieldChainDataEntry.SkillData> Skills { get; set; }

		public StatusType Status { get; set; }

		public uint WarFieldID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleCount = Convert.ToInt32(dict["battle_count"]);
			ChainCount = Convert.ToUInt32(dict["chain_count"]);
			InitialScore = Convert.ToUInt32(dict["initial_score"]);
			InitialTotalLife = Convert.ToUInt32(dict["initial_total_life"]);
			LastWeather = Convert.ToByte(dict["last_weather"]);
			RemainingRound = Convert.ToUInt32(dict["remaining_round"]);
			// The int is cast without a range check, so a stored 5 becomes an unnamed ResultType
			// that matches no case label.
			Result = (ResultType)Convert.ToInt32(dict["result"]);
			Status = (StatusType)Convert.ToInt32(dict["status"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			// Each list is replaced with a new one on every Init, so a reference taken before Init
			// keeps the old rows.
			Characters = new List<CharacterData>();
			foreach (IDictionary c in Rows(dict["characters"]))
			{
				// Example row {unit_id: 1, slot_id: 2, life: 300, skill_gauge: 40} becomes
				// CharacterData with UnitID 1, SlotID 2, Life 300 and SkillGauge 40.
				Characters.Add(new CharacterData(Convert.ToByte(c["unit_id"]), Convert.ToByte(c["slot_id"]), Convert.ToUInt32(c["life"]), Convert.ToInt32(c["skill_gauge"])));
			}
			EnemyUnits = new List<EnemyUnitData>();
			foreach (IDictionary u in Rows(dict["enemy_units"]))
			{
				List<EnemyData> enemies = new List<EnemyData>();
				foreach (IDictionary e in Rows(u["enemies"]))
				{
					enemies.Add(new EnemyData(Convert.ToByte(e["slot_id"]), Convert.ToUInt32(e["lv"]), Convert.ToUInt32(e["variation_id"])));
				}
				// A null spawn_round becomes a null SpawnRound, kept apart from round 0. The
				// members come from the enemies list built just above.
				EnemyUnits.Add(new EnemyUnitData(Convert.ToUInt32(u["enemy_unit_id"]), Convert.ToByte(u["unit_id"]), Convert.ToBoolean(u["is_main_unit"]),
					Convert.ToUInt32(u["initial_area_id"]), u["spawn_round"] == null ? (uint?)null : Convert.ToUInt32(u["spawn_round"]), enemies));
			}
			Skills = new List<SkillData>();
			foreach (IDictionary s in Rows(dict["skills"]))
			{
				Skills.Add(new SkillData(Convert.ToUInt32(s["skill_id"]), Convert.ToUInt32(s["remaining_capacity"])));
			}
		}

		/// <summary> A nested list column, as a list or as its MiniJSON text. </summary>
		private static IList Rows(object column)
		{
			// A list column is used as it is, and any other value is turned into text and parsed
			// with MiniJSON. When a value gives no list, the result is an empty array, so the
			// loops run zero times.
			return (column as IList ?? MiniJSON.Json.Deserialize(Convert.ToString(column)) as IList) ?? new object[0];
		}
	
		public class CharacterData
		{
			public CharacterData(byte unitID, byte slotID, uint life, int skillGauge)
			{
				UnitID = unitID; SlotID = slotID; Life = life; SkillGauge = skillGauge;
			}
			public uint Life { get; set; }
			public int SkillGauge { get; set; }
			public byte SlotID { get; set; }
			public byte UnitID { get; set; }
		}
	
		public class EnemyData
		{
			public EnemyData(byte slotID, uint lv, uint variationID)
			{
				SlotID = slotID; Lv = lv; VariationID = variationID;
			}
			public byte SlotID { get; set; }
			public uint Lv { get; set; }
			public uint VariationID { get; set; }
		}
	
		public class EnemyUnitData
		{
			public EnemyUnitData(uint enemyUnitID, byte unitID, bool isMainUnit, uint initialAreaID, uint? spawnRound, List<EnemyData> enemies)
			{
				EnemyUnitID = enemyUnitID; UnitID = unitID; IsMainUnit = isMainUnit; InitialAreaID = initialAreaID; SpawnRound = spawnRound; Enemies = enemies;
			}
			public List<EnemyData> Enemies { get; set; }
			public uint EnemyUnitID { get; set; }
			public uint InitialAreaID { get; set; }
			public bool IsMainUnit { get; set; }
			public uint? SpawnRound { get; set; }
			public byte UnitID { get; set; }
		}
	
		public class SkillData
		{
			public SkillData(uint skillID, uint remainingCapacity)
			{
				SkillID = skillID; RemainingCapacity = remainingCapacity;
			}
			public uint RemainingCapacity { get; set; }
			public uint SkillID { get; set; }
		}
	
		/// <summary> The chain sets WIN, RECORD_OVER (expired), RETIRE and LOST; the names its readers use for those
		/// states stand for the same values. Lose, Defeat and failed stay apart: their readers disagree on which
		/// state they are (the point result reads Lose as a loss, the result log as a retirement). </summary>
		public enum ResultType
		{
			/// <summary>
			/// The values run WIN 0, RECORD_OVER 1, RETIRE 2 and LOST 3. The later names either
			/// alias these or take their own numbers: 7, 9, 11 and 12.
			/// </summary>
			WIN,
			RECORD_OVER,
			RETIRE,
			LOST,
			/// <summary>
			/// Aliases share a value, so a switch cannot list both TIMEOVER and RECORD_OVER as
			/// cases, because duplicate case labels fail to compile. Enum.ToString on 1 may give
			/// any of its names.
			/// </summary>
			TIMEOVER = RECORD_OVER,
			LOSE = LOST,
			Win = WIN,
			Lose = 7,
			Surrender = RETIRE,
			Unknown = 9,
			TimeUp = RECORD_OVER,
			Defeat = 11,
			failed = 12
		}
	
		public enum StatusType
		{
			/// <summary>
			/// Playing is 0 and FINISHED is 1, read from the status column by the cast in Init.
			/// </summary>
			Playing,
			FINISHED
		}
	}
}
