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


		/// <summary> The result of the ranking with the key; null when there is none. </summary>
		public Landetix.Dao.PlayerData.UserRankingResultDataEntry FindByKey(string key)
		{
			return GetFirstMatchedEntry<UserRankingResultDataEntry>(e => e.Key == key);
		}
	}
}
