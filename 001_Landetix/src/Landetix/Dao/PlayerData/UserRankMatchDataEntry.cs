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

		/// <summary> The rank match tutorials the player has seen. </summary>
		public List<int> CompletedTutorialTypes { get; private set; } = new List<int>();

		/// <summary> The events whose grade the player has had decided. </summary>
		public List<int> DecideGradeHistory { get; private set; } = new List<int>();

		/// <summary> By event, then by term: whether the term's reward was got (false: getting it failed). </summary>
		public Dictionary<int, Dictionary<int, bool>> GotRewardHistory { get; private set; } = new Dictionary<int, Dictionary<int, bool>>();

		/// <summary> The players met as opponents, oldest first. </summary>
		public List<uint> OpponentHistory { get; private set; } = new List<uint>();

		public Dictionary<uint, UserRankMatchDataEntry.OpponentData> Opponents { get; set; } = new Dictionary<uint, UserRankMatchDataEntry.OpponentData>();

		/// <summary> The events the player has entered. </summary>
		public List<int> ParticipateEventHistory { get; private set; } = new List<int>();

		public Dictionary<int, long> DecideGradeAvailableTimes { get; private set; } = new Dictionary<int, long>();

		public void AddCompletedTutorialType(int tutorialType)
		{
			if (!CompletedTutorialTypes.Contains(tutorialType))
			{
				CompletedTutorialTypes.Add(tutorialType);
			}
		}

		public void AddDecideGradeAvailableTime(int eventID, long time)
		{
			DecideGradeAvailableTimes[eventID] = time;
		}

		public void AddToDecideGradeHistory(int eventID)
		{
			if (!DecideGradeHistory.Contains(eventID))
			{
				DecideGradeHistory.Add(eventID);
			}
		}

		public void AddToParticipatedEventHistory(int eventID)
		{
			if (!ParticipateEventHistory.Contains(eventID))
			{
				ParticipateEventHistory.Add(eventID);
			}
		}

		public long GetDecideGradeAvailableTime(int eventID)
		{
			long time;
			return DecideGradeAvailableTimes.TryGetValue(eventID, out time) ? time : 0;
		}

		/// <summary> 1 when the term's reward was got, 0 when getting it failed, -1 when it was never tried. </summary>
		public int GetRewardHistory(int eventID, int termID)
		{
			Dictionary<int, bool> terms;
			bool got;
			return GotRewardHistory.TryGetValue(eventID, out terms) && terms.TryGetValue(termID, out got) ? (got ? 1 : 0) : -1;
		}

		public void SetRewardHistory(int eventID, int termID, bool got)
		{
			if (!GotRewardHistory.ContainsKey(eventID))
			{
				GotRewardHistory[eventID] = new Dictionary<int, bool>();
			}
			GotRewardHistory[eventID][termID] = got;
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CompletedTutorialTypes = Ints(dict["completed_tutorial_types"]);
			DecideGradeHistory = Ints(dict["decide_grade_history"]);
			ParticipateEventHistory = Ints(dict["participate_event_history"]);
			OpponentHistory = IDs(dict["opponent_history"]);
			Opponents = Read<Dictionary<uint, OpponentData>>(dict["opponents"] ?? new Hashtable());
			DecideGradeAvailableTimes = Read<Dictionary<int, long>>(dict["decide_grade_available_times"] ?? new Hashtable());
			foreach (DictionaryEntry byEvent in (dict["got_reward_history"] as IDictionary) ?? new Hashtable())
			{
				foreach (DictionaryEntry byTerm in (IDictionary)byEvent.Value)
				{
					SetRewardHistory(Convert.ToInt32(byEvent.Key), Convert.ToInt32(byTerm.Key), Convert.ToBoolean(byTerm.Value));
				}
			}
		}

		private static List<int> Ints(object list)
		{
			List<int> ints = new List<int>();
			foreach (object value in (list as IList) ?? new object[0])
			{
				ints.Add(Convert.ToInt32(value));
			}
			return ints;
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
