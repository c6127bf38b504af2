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

		/// <summary> The claims are kept one a ranking key, as the claim handler finds them by key. </summary>
		public override string DictionaryKey
		{
			get { return Key ?? ID.ToString(); }
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsClaimed = Convert.ToBoolean(dict["is_claimed"]);
			Key = Convert.ToString(dict["key"]);
		}
	}
}
