using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankMatchDataEntry() {}

		public UserRankMatchDataEntry(IDictionary dict) : base(dict) {}

		public int CompletedTutorialTypes { get; private set; }

		public int DecideGradeHistory { get; private set; }

		public int GotRewardHistory { get; private set; }

		public int OpponentHistory { get; private set; }

		public Dictionary<uint, UserRankMatchDataEntry.OpponentData> Opponents { get; set; }

		public int ParticipateEventHistory { get; private set; }

		public void AddCompletedTutorialType(int arg0)
		{
			throw new NotImplementedException();
		}

		public void AddDecideGradeAvailableTime(int arg0)
		{
			throw new NotImplementedException();
		}

		public void AddToDecideGradeHistory(int arg0)
		{
			throw new NotImplementedException();
		}

		public void AddToParticipatedEventHistory(int arg0)
		{
			throw new NotImplementedException();
		}

		public long GetDecideGradeAvailableTime(int arg0)
		{
			throw new NotImplementedException();
		}

		public int GetRewardHistory(int arg0)
		{
			throw new NotImplementedException();
		}

		public void SetRewardHistory(int arg0, int arg1, bool arg2)
		{
			throw new NotImplementedException();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CompletedTutorialTypes = Convert.ToInt32(dict["completed_tutorial_types"]);
			DecideGradeHistory = Convert.ToInt32(dict["decide_grade_history"]);
			GotRewardHistory = Convert.ToInt32(dict["got_reward_history"]);
			OpponentHistory = Convert.ToInt32(dict["opponent_history"]);
			ParticipateEventHistory = Convert.ToInt32(dict["participate_event_history"]);
		}
	
		public class OpponentData
		{
			public int Characters { get; set; }
			public int CityPowerUpParams { get; set; }
			public bool IsRival { get; set; }
			public int MainUnitStrength { get; set; }
			public string Name { get; set; }
			public uint PlayerID { get; set; }
		}
	}
}
