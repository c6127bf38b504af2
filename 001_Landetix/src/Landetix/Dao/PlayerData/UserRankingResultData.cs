using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankingResultData : TeldaRel.Transaction.MutableDaoBase<UserRankingResultDataEntry>
	{
		public UserRankingResultData(IList list) : base(list) {}
		public UserRankingResultData(IDictionary dict) : base(dict) {}

	

		public Landetix.Dao.PlayerData.UserRankingResultDataEntry FindByKey(string arg0)
		{
			throw new NotImplementedException();
		}
}
}
