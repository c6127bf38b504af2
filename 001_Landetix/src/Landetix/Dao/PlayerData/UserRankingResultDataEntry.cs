using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankingResultDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankingResultDataEntry() {}

		public UserRankingResultDataEntry(IDictionary dict) : base(dict) {}

		public bool IsClaimed { get; set; }

		public int Rank { get; set; }

		public Landetix.Dao.PlayerData.UserRankingRankStatusType? Status { get; set; }

		public string Key { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Key = dict["key"].ToString();
			IsClaimed = Convert.ToBoolean(dict["is_claimed"]);
			Rank = Convert.ToInt32(dict["rank"]);
		}
	}
}
