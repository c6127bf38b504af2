using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PlayerDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public PlayerDaoEntry() {}

		public PlayerDaoEntry(IDictionary dict) : base(dict) {}

		public long UpdatedAt { get; private set; }

		public UserDataEntry User { get; private set; }

		public List<UserChallengeWarFieldRankingScoreDataEntry> UserChallengeWarFieldRankingScores { get; private set; }

		public List<UserCharacterDataEntry> UserCharacters { get; private set; }

		public List<UserDeckCharacterDataEntry> UserDeckCharacters { get; private set; }

		public List<UserFacilityDataEntry> UserFacilities { get; private set; }

		public List<UserEventResultDataEntry> UserEventResults { get; private set; }

		/// <summary> The player's result in the event; null when the player has none. </summary>
		public UserEventResultDataEntry FindEventResultDataByEventID(int eventID)
		{
			return UserEventResults.Find(e => e.EventID == eventID);
		}

		/// <summary>
		/// Reads another player's data: its player_id, and in player_data each player Dao's rows
		/// under the Dao's class name.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["player_id"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			IDictionary playerData = (dict["player_data"] as IDictionary) ?? new Hashtable();
			User = Rows(playerData, "UserData").ConvertAll(row => new UserDataEntry(row)).Find(e => true);
			UserCharacters = Rows(playerData, "UserCharacterData").ConvertAll(row => new UserCharacterDataEntry(row));
			UserDeckCharacters = Rows(playerData, "UserDeckCharacterData").ConvertAll(row => new UserDeckCharacterDataEntry(row));
			UserFacilities = Rows(playerData, "UserFacilityData").ConvertAll(row => new UserFacilityDataEntry(row));
			UserEventResults = Rows(playerData, "UserEventResultData").ConvertAll(row => new UserEventResultDataEntry(row));
			UserChallengeWarFieldRankingScores = Rows(playerData, "UserChallengeWarFieldRankingScoreData").ConvertAll(row => new UserChallengeWarFieldRankingScoreDataEntry(row));
		}

		/// <summary>
		/// A Dao's rows: a list, an object holding them under "data", an object of rows by their
		/// keys, or one row.
		/// </summary>
		internal static List<IDictionary> Rows(IDictionary playerData, string daoName)
		{
			return TeldaRel.Transaction.Dao.Rows(playerData[daoName]).Cast<IDictionary>().ToList();
		}
	}
}
