using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingResultDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserChallengeWarFieldRankingResultDataEntry() {}

		public UserChallengeWarFieldRankingResultDataEntry(IDictionary dict) : base(dict) {}

		public string Key { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Key = dict["key"].ToString();
		}
	}
}
