using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingResultData : TeldaRel.Transaction.MutableDaoBase<UserChallengeWarFieldRankingResultDataEntry>
	{
		public UserChallengeWarFieldRankingResultData(IList list) : base(list) {}
		public UserChallengeWarFieldRankingResultData(IDictionary dict) : base(dict) {}


		/// <summary> The result of the ranking with the key; null when there is none. </summary>
		public Landetix.Dao.PlayerData.IUserRankingRankClaim FindByKey(string key)
		{
			return GetFirstMatchedEntry<UserChallengeWarFieldRankingResultDataEntry>(e => e.Key == key);
		}
	}
}
