using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchSessionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankMatchSessionDataEntry() {}

		public UserRankMatchSessionDataEntry(IDictionary dict) : base(dict) {}

		public int BattleResult { get; set; }

		public int BattleState { get; set; }

		public int CheckPoint { get; set; }

		public byte DeckID { get; set; }

		public int DeckStatus { get; private set; }

		public long EnemyRetreatTime { get; set; }

		public int EventID { get; set; }

		public int FeverState { get; set; }

		public bool IsBoost { get; set; }

		public bool IsMatchingFinished { get; set; }

		public bool IsReplay { get; set; }

		public bool IsRival { get; set; }

		public bool IsSkipBattle { get; set; }

		public long LastAccessEntranceTime { get; set; }

		public long LastAccessTime { get; set; }

		public uint LastCheckedPosition { get; set; }

		public long LastUpdateBoumaruMasterTime { get; set; }

		public long LastUpdateUserGradeTime { get; set; }

		public uint PointInRound { get; set; }

		public uint SpotID { get; set; }

		public long StartBattleTime { get; set; }

		public int TermID { get; set; }

		public int TotalBattlePowerUsedInRound { get; set; }

		public byte UnitID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleResult = Convert.ToInt32(dict["battle_result"]);
			BattleState = Convert.ToInt32(dict["battle_state"]);
			CheckPoint = Convert.ToInt32(dict["check_point"]);
			DeckID = Convert.ToByte(dict["deck_id"]);
			DeckStatus = Convert.ToInt32(dict["deck_status"]);
			EnemyRetreatTime = Convert.ToInt64(dict["enemy_retreat_time"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			FeverState = Convert.ToInt32(dict["fever_state"]);
			IsBoost = Convert.ToBoolean(dict["is_boost"]);
			IsMatchingFinished = Convert.ToBoolean(dict["is_matching_finished"]);
			IsReplay = Convert.ToBoolean(dict["is_replay"]);
			IsRival = Convert.ToBoolean(dict["is_rival"]);
			IsSkipBattle = Convert.ToBoolean(dict["is_skip_battle"]);
			LastAccessEntranceTime = Convert.ToInt64(dict["last_access_entrance_time"]);
			LastAccessTime = Convert.ToInt64(dict["last_access_time"]);
			LastCheckedPosition = Convert.ToUInt32(dict["last_checked_position"]);
			LastUpdateBoumaruMasterTime = Convert.ToInt64(dict["last_update_boumaru_master_time"]);
			LastUpdateUserGradeTime = Convert.ToInt64(dict["last_update_user_grade_time"]);
			PointInRound = Convert.ToUInt32(dict["point_in_round"]);
			SpotID = Convert.ToUInt32(dict["spot_id"]);
			StartBattleTime = Convert.ToInt64(dict["start_battle_time"]);
			TermID = Convert.ToInt32(dict["term_id"]);
			TotalBattlePowerUsedInRound = Convert.ToInt32(dict["total_battle_power_used_in_round"]);
			UnitID = Convert.ToByte(dict["unit_id"]);
		}
	}
}
