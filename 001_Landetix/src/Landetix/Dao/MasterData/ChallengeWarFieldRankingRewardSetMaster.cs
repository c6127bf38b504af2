/*
 * Holds the ranking reward set rows and adds FindAllBySetID, which gathers every row with the
 * given set ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldRankingRewardSetMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldRankingRewardSetMasterEntry>
	{
		public ChallengeWarFieldRankingRewardSetMaster(IList list) : base(list) {}
		public ChallengeWarFieldRankingRewardSetMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// Filters on SetID with GetAllMatchedEntry, so a set spread over several rows comes back
		/// as all of them.
		/// </summary>
		public List<ChallengeWarFieldRankingRewardSetMasterEntry> FindAllBySetID(uint setID)
		{
			return GetAllMatchedEntry<ChallengeWarFieldRankingRewardSetMasterEntry>(e => e.SetID == setID);
		}
}
}
