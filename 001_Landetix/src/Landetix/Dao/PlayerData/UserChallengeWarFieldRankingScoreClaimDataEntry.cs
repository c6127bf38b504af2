using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingScoreClaimDataEntry : TeldaRel.Transaction.DaoEntry, IUserScoreClaim
	{
		public UserChallengeWarFieldRankingScoreClaimDataEntry() {}

		public UserChallengeWarFieldRankingScoreClaimDataEntry(IDictionary dict) : base(dict) {}

		public bool IsClaimed { get; set; }

		public string Key { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsClaimed = Convert.ToBoolean(dict["is_claimed"]);
			Key = Convert.ToString(dict["key"]);
		}
	}
}
