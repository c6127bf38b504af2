/*
 * Holds the ranking reward rows for the challenge war field and adds FindAllByGroupID, which
 * gathers every row with the given group ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldRankingRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldRankingRewardMasterEntry>
	{
		public ChallengeWarFieldRankingRewardMaster(IList list) : base(list) {}
		public ChallengeWarFieldRankingRewardMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// Uses GetAllMatchedEntry, so every row in the group is returned, not just the first.
		/// </summary>
		public List<ChallengeWarFieldRankingRewardMasterEntry> FindAllByGroupID(uint groupID)
		{
			return GetAllMatchedEntry<ChallengeWarFieldRankingRewardMasterEntry>(e => e.GroupID == groupID);
		}
}
}
