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

	

		public Landetix.Dao.PlayerData.IUserRankingRankClaim FindByKey(string arg0)
		{
			throw new NotImplementedException();
		}
}
}
