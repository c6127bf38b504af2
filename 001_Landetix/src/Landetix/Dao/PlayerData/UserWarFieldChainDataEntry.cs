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
			Result = (ResultType)Convert.ToInt32(dict["result"]);
			Status = (StatusType)Convert.ToInt32(dict["status"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	
		public class CharacterData
		{
			public uint Life { get; set; }
			public int SkillGauge { get; set; }
			public byte SlotID { get; set; }
			public byte UnitID { get; set; }
		}
	
		public class EnemyUnitData
		{
			public int Enemies { get; set; }
			public uint EnemyUnitID { get; set; }
			public uint InitialAreaID { get; set; }
			public bool IsMainUnit { get; set; }
			public int SpawnRound { get; set; }
			public byte UnitID { get; set; }
		}
	
		public class SkillData
		{
			public int RemainingCapacity { get; set; }
			public uint SkillID { get; set; }
		}
	
		public enum ResultType
		{
			WIN,
			RECORD_OVER,
			RETIRE,
			LOST,
			TIMEOVER,
			LOSE,
			Win,
			Lose,
			Surrender,
			Unknown,
			TimeUp,
			Defeat,
			failed
		}
	
		public enum StatusType
		{
			FINISHED,
			Playing,
			Ready,
			After
		}
	}
}
