using System;
using System.Collections;
using System.Collections.Generic;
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

		public int UserChallengeWarFieldRankingScores { get; private set; }

		public List<UserCharacterDataEntry> UserCharacters { get; private set; }

		public List<UserDeckCharacterDataEntry> UserDeckCharacters { get; private set; }

		public List<UserFacilityDataEntry> UserFacilities { get; private set; }

		public void FindEventResultDataByEventID(int arg0)
		{
			throw new NotImplementedException();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			UserChallengeWarFieldRankingScores = Convert.ToInt32(dict["user_challenge_war_field_ranking_scores"]);
		}
	}
}
