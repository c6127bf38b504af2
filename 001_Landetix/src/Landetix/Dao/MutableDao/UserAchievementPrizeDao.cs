using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	/// <summary> The player's achievements; a claimed prize is saved back to the server (ClaimAchievementKeyDao). </summary>
	public class UserAchievementPrizeDao : TeldaRel.Transaction.MutableDaoBase<UserAchievementPrizeDaoEntry>
	{
		public UserAchievementPrizeDao(IList list) : base(list) {}
		public UserAchievementPrizeDao(IDictionary dict) : base(dict) {}

	}
}
