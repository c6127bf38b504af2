/*
 * Turns one raw row of chain settings into typed values. Init reads the flat numeric columns
 * first, then builds three private nested objects from the row's sub-dictionaries, which callers
 * see only through interface-typed properties. Child and Map let a missing or wrongly typed nested
 * column become an empty dictionary instead of an exception, so absent nested settings read as
 * zeros and empty maps. Every conversion goes through Convert, so a key the dictionary reports as
 * null (Hashtable and Dictionary do this for a missing key) becomes 0. A value out of range for
 * the target type, such as a negative count, throws OverflowException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainConfigMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldChainConfigMasterEntry() {}

		public WarFieldChainConfigMasterEntry(IDictionary dict) : base(dict) {}

		public Landetix.Dao.MasterData.IWarFieldChainEnemyParameterSetting EnemyParameterSetting { get; private set; }

		public uint ExtendRoundCount { get; private set; }

		public uint InitialMaxRound { get; private set; }

		public uint LevelGroup { get; private set; }

		public float LifeRecoverRate { get; private set; }

		public int MaxLootCount { get; private set; }

		public Landetix.Dao.MasterData.IWarFieldChainRareUnitSetting RareUnitSetting { get; private set; }

		public Landetix.Dao.MasterData.IWarFieldChainScoreSetting ScoreSetting { get; private set; }

		public uint WeatherGroup { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ExtendRoundCount = Convert.ToUInt32(dict["extend_round_count"]);
			InitialMaxRound = Convert.ToUInt32(dict["initial_max_round"]);
			LevelGroup = Convert.ToUInt32(dict["level_group"]);
			LifeRecoverRate = Convert.ToSingle(dict["life_recover_rate"]);
			MaxLootCount = Convert.ToInt32(dict["max_loot_count"]);
			WeatherGroup = Convert.ToUInt32(dict["weather_group"]);
			// Each nested constructor reads its own keys from the child dictionary. When the
			// column is missing, Child hands it an empty Hashtable, so every field of
			// ScoreSetting, for example, becomes 0 and AreaScoreMap stays empty.
			EnemyParameterSetting = new EnemyParameter(Child(dict, "enemy_parameter_setting"));
			RareUnitSetting = new RareUnit(Child(dict, "rare_unit_setting"));
			ScoreSetting = new Score(Child(dict, "score_setting"));
		}

		/// <summary> The object under the column; an empty one when the column is missing. </summary>
		private static IDictionary Child(IDictionary dict, string column)
		{
			// A present value that is not a dictionary, such as text, also yields an empty
			// Hashtable because of the as cast.
			return (dict[column] as IDictionary) ?? new Hashtable();
		}

		/// <summary>
		/// Copies a nested object column into a typed Dictionary. Each raw key is first turned into
		/// a string and then converted by key, and each value is converted by value. Example: {"1":
		/// 0.5, "2": 0.25} with Convert.ToByte and Convert.ToSingle gives {1: 0.5f, 2: 0.25f}.
		/// </summary>
		private static Dictionary<TKey, TValue> Map<TKey, TValue>(object column, Func<string, TKey> key, Func<object, TValue> value)
		{
			var map = new Dictionary<TKey, TValue>();
			foreach (DictionaryEntry e in (column as IDictionary) ?? new Hashtable())
			{
				// The indexer assigns rather than calling Add, so two raw keys that convert to the
				// same key, such as "3" and "03", keep only the one enumerated last instead of
				// throwing. A key that does not parse or overflows the key type throws.
				map[key(e.Key.ToString())] = value(e.Value);
			}
			return map;
		}

		/// <summary> The enemies' life: offset and gain a level, and the weights of the level partitions by slot. </summary>
		private class EnemyParameter : IWarFieldChainEnemyParameterSetting
		{
			public EnemyParameter(IDictionary dict)
			{
				LifeEnhancementOffset = Convert.ToInt32(dict["life_enhancement_offset"]);
				LifeEnhancementPerLv = Convert.ToInt32(dict["life_enhancement_per_lv"]);
				EnemyLvPartitionWeights = new List<IWarFieldChainEnemyLvPartitionWeight>();
				// A missing or non-list column leaves the list empty. Each element must be a
				// dictionary, or the cast throws InvalidCastException.
				foreach (object weight in (dict["enemy_lv_partition_weights"] as IList) ?? new object[0])
				{
					EnemyLvPartitionWeights.Add(new PartitionWeight((IDictionary)weight));
				}
			}

			public int LifeEnhancementOffset { get; private set; }

			public int LifeEnhancementPerLv { get; private set; }

			public List<IWarFieldChainEnemyLvPartitionWeight> EnemyLvPartitionWeights { get; private set; }
		}

		private class PartitionWeight : IWarFieldChainEnemyLvPartitionWeight
		{
			public PartitionWeight(IDictionary dict)
			{
				// Convert.ToByte throws OverflowException for a slot_id outside 0 to 255.
				SlotID = Convert.ToByte(dict["slot_id"]);
				Weight = Convert.ToInt32(dict["weight"]);
			}

			public byte SlotID { get; private set; }

			public int Weight { get; private set; }
		}

		/// <summary> Rare units: spawn rate by slot, how many and until which round, and their score bonus. </summary>
		private class RareUnit : IWarFieldChainRareUnitSetting
		{
			public RareUnit(IDictionary dict)
			{
				// Slot keys arrive as strings and are parsed to byte, so "1" becomes slot 1 and
				// "300" throws OverflowException.
				SpawnRateMap = Map(dict["spawn_rate_map"], k => Convert.ToByte(k), v => Convert.ToSingle(v));
				MaxSpawn = Convert.ToUInt32(dict["max_spawn"]);
				MaxSpawnRound = Convert.ToUInt32(dict["max_spawn_round"]);
				BonusScoreRate = Convert.ToSingle(dict["bonus_score_rate"]);
			}

			public Dictionary<byte, float> SpawnRateMap { get; private set; }

			public uint MaxSpawn { get; private set; }

			public uint MaxSpawnRound { get; private set; }

			public float BonusScoreRate { get; private set; }
		}

		/// <summary> The score of an area by its kind, and the unit score's coefficients. </summary>
		private class Score : IWarFieldChainScoreSetting
		{
			public Score(IDictionary dict)
			{
				// Both keys and values of area_score_map become uint, so a negative value throws
				// OverflowException.
				AreaScoreMap = Map(dict["area_score_map"], k => Convert.ToUInt32(k), v => Convert.ToUInt32(v));
				AreaPerfectScore = Convert.ToUInt32(dict["area_perfect_score"]);
				UnitScoreEnemyLifeCoeff = Convert.ToSingle(dict["unit_score_enemy_life_coeff"]);
				UnitScoreLifeDiffCoeff = Convert.ToSingle(dict["unit_score_life_diff_coeff"]);
				UnitScoreLifeDiffAdjustment = Convert.ToSingle(dict["unit_score_life_diff_adjustment"]);
				UnitScoreConstant = Convert.ToSingle(dict["unit_score_constant"]);
				UnitPerfectScore = Convert.ToUInt32(dict["unit_perfect_score"]);
			}

			public Dictionary<uint, uint> AreaScoreMap { get; private set; }

			public uint AreaPerfectScore { get; private set; }

			public float UnitScoreEnemyLifeCoeff { get; private set; }

			public float UnitScoreLifeDiffCoeff { get; private set; }

			public float UnitScoreLifeDiffAdjustment { get; private set; }

			public float UnitScoreConstant { get; private set; }

			public uint UnitPerfectScore { get; private set; }
		}
	}
}
