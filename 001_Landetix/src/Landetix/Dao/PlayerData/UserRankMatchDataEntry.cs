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

		public void AddCompletedTutorialType(int tutorialType)
		{
			if (!CompletedTutorialTypeList.Contains(tutorialType))
			{
				CompletedTutorialTypeList.Add(tutorialType);
			}
		}

		public void AddDecideGradeAvailableTime(int eventID, long time)
		{
			DecideGradeAvailableTimes[eventID] = time;
		}

		public void AddToDecideGradeHistory(int eventID)
		{
			if (!DecideGradeEventIDs.Contains(eventID))
			{
				DecideGradeEventIDs.Add(eventID);
			}
		}

		public void AddToParticipatedEventHistory(int eventID)
		{
			if (!ParticipatedEventIDs.Contains(eventID))
			{
				ParticipatedEventIDs.Add(eventID);
			}
		}

		public long GetDecideGradeAvailableTime(int eventID)
		{
			long time;
			return DecideGradeAvailableTimes.TryGetValue(eventID, out time) ? time : 0;
		}

		public int GetRewardHistory(int eventID, int termID)
		{
			// 1 when the term's reward was got, 0 when getting it failed, -1 when it was never tried.
			int got;
			return RewardHistories.TryGetValue(RewardHistoryKey(eventID, termID), out got) ? got : -1;
			}

			private static string RewardHistoryKey(int eventID, int termID)
			{
				return eventID + ":" + termID;
		}

		public void SetRewardHistory(int eventID, int termID, bool got)
		{
			RewardHistories[RewardHistoryKey(eventID, termID)] = got ? 1 : 0;
		}

		public List<int> CompletedTutorialTypeList { get; private set; } = new List<int>();

		public List<int> DecideGradeEventIDs { get; private set; } = new List<int>();

		public List<int> ParticipatedEventIDs { get; private set; } = new List<int>();

		public Dictionary<int, long> DecideGradeAvailableTimes { get; private set; } = new Dictionary<int, long>();

		public Dictionary<string, int> RewardHistories { get; private set; } = new Dictionary<string, int>();

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CompletedTutorialTypes = Convert.ToInt32(dict["completed_tutorial_types"]);
			DecideGradeHistory = Convert.ToInt32(dict["decide_grade_history"]);
			GotRewardHistory = Convert.ToInt32(dict["got_reward_history"]);
			OpponentHistory = Convert.ToInt32(dict["opponent_history"]);
			ParticipateEventHistory = Convert.ToInt32(dict["participate_event_history"]);
		}
	
		/// <summary> An opponent as the rank match keeps it: enough to rebuild its main unit and city bonuses. </summary>
		public class OpponentData
		{
			public OpponentData(uint playerID, string name, uint mainUnitStrength, Dictionary<byte, MinimalCharacterData> characters,
				Dictionary<uint, Landetix.Model.MinimalCityPowerUpParam> cityPowerUpParams, bool isRival)
			{
				PlayerID = playerID;
				Name = name;
				MainUnitStrength = mainUnitStrength;
				Characters = characters;
				CityPowerUpParams = cityPowerUpParams;
				IsRival = isRival;
			}

			public Dictionary<byte, MinimalCharacterData> Characters { get; set; }
			public Dictionary<uint, Landetix.Model.MinimalCityPowerUpParam> CityPowerUpParams { get; set; }
			public bool IsRival { get; set; }
			public uint MainUnitStrength { get; set; }
			public string Name { get; set; }
			public uint PlayerID { get; set; }
		}
	}
}
