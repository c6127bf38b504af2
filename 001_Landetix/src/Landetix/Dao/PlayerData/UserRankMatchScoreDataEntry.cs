using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchScoreDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankMatchScoreDataEntry() {}

		public UserRankMatchScoreDataEntry(IDictionary dict) : base(dict) {}

		public int EventID { get; set; }

		public long LastBattleWinTime { get; set; }

		public long LastRoundWinTime { get; set; }

		public uint GetDayTotalPoint(int arg0)
		{
			throw new NotImplementedException();
		}

		public long GetFirstBattleTime(int arg0)
		{
			throw new NotImplementedException();
		}

		public uint GetTermTotalPoint(int arg0)
		{
			throw new NotImplementedException();
		}

		public void SetDayTotalPoint(int arg0)
		{
			throw new NotImplementedException();
		}

		public void SetFirstBattleTime(int arg0, long arg1)
		{
			throw new NotImplementedException();
		}

		public void SetTermTotalPoint(int arg0, uint arg1)
		{
			throw new NotImplementedException();
		}

		public bool Clone()
		{
			throw new NotImplementedException();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			LastBattleWinTime = Convert.ToInt64(dict["last_battle_win_time"]);
			LastRoundWinTime = Convert.ToInt64(dict["last_round_win_time"]);
		}
	}
}
