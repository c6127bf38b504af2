using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class UserAchievementPrizeDao : TeldaRel.Transaction.ImmutableDaoBase<UserAchievementPrizeDaoEntry>
	{
		public UserAchievementPrizeDao(IList list) : base(list) {}
		public UserAchievementPrizeDao(IDictionary dict) : base(dict) {}

	}
}
