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

		public int AreaID { get; set; }

		public int BattleLoseFlag { get; private set; }

		public long CreatedAt { get; private set; }

		public bool IsSkipBattle { get; set; }

		public int LoopMapClearCount { get; set; }

		public uint NextAreaNum { get; private set; }

		public uint PageView { get; set; }

		public int TotalBattleCount { get; private set; }

		public uint TotalClearArea { get; set; }

		public bool TutorialFinished { get; private set; }

		public uint WarFieldID { get; set; }

		public void GetCurrentAreaIDByRange()
		{
			throw new NotImplementedException();
		}

		public uint GetCurrentClearCountByRange(uint arg0)
		{
			throw new NotImplementedException();
		}

		public void GetCurrentWarFieldIDByRange(uint arg0)
		{
			throw new NotImplementedException();
		}

		public Dictionary<string, uint> GetProgressByRange(uint arg0)
		{
			throw new NotImplementedException();
		}

		public bool IsRangeCleared(uint arg0)
		{
			throw new NotImplementedException();
		}

		public void SetCurrentProgressMap(int arg0)
		{
			throw new NotImplementedException();
		}

		public uint ScenarioID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ScenarioID = Convert.ToUInt32(dict["scenario_id"]);
			AreaID = Convert.ToInt32(dict["area_id"]);
			BattleLoseFlag = Convert.ToInt32(dict["battle_lose_flag"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			IsSkipBattle = Convert.ToBoolean(dict["is_skip_battle"]);
			LoopMapClearCount = Convert.ToInt32(dict["loop_map_clear_count"]);
			NextAreaNum = Convert.ToUInt32(dict["next_area_num"]);
			PageView = Convert.ToUInt32(dict["page_view"]);
			TotalBattleCount = Convert.ToInt32(dict["total_battle_count"]);
			TotalClearArea = Convert.ToUInt32(dict["total_clear_area"]);
			TutorialFinished = Convert.ToBoolean(dict["tutorial_finished"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
