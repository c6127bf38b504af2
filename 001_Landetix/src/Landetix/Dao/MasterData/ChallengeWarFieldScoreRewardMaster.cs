/*
 * Holds the score reward rows for the challenge war field and adds FindAllByGroupID, which gathers
 * every row with the given group ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldScoreRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldScoreRewardMasterEntry>
	{
		public ChallengeWarFieldScoreRewardMaster(IList list) : base(list) {}
		public ChallengeWarFieldScoreRewardMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// Same filter as the ranking reward master, applied to score reward rows.
		/// </summary>
		public List<ChallengeWarFieldScoreRewardMasterEntry> FindAllByGroupID(uint groupID)
		{
			return GetAllMatchedEntry<ChallengeWarFieldScoreRewardMasterEntry>(e => e.GroupID == groupID);
		}
}
}
