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
		}
	}
}
