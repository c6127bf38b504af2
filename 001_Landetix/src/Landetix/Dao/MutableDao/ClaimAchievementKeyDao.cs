using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	/// <summary>
	/// Claims an achievement's prize in the player's achievement records, so it is not given again.
	/// </summary>
	public static class ClaimAchievementKeyDao
	{
		public static void ClaimAchievement(string achievementKey)
		{
			UserAchievementPrizeDao dao = TeldaRel.Transaction.Dao.GetInstance<UserAchievementPrizeDao>();
			UserAchievementPrizeDaoEntry entry = dao == null ? null : (UserAchievementPrizeDaoEntry)dao.GetEntry(achievementKey);
			if (entry == null)
			{
				throw new KeyNotFoundException("no achievement key found:" + achievementKey);
			}
			entry.IsReceived = true;
			// Dirty, so the next save of the player's data tells the server.
			dao.InsertEntry(entry);
		}
	}
}
