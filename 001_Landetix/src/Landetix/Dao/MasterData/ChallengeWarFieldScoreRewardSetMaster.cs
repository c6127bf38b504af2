/*
 * Holds the score reward set rows and adds FindAllBySetID, which gathers every row with the given
 * set ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldScoreRewardSetMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldScoreRewardSetMasterEntry>
	{
		public ChallengeWarFieldScoreRewardSetMaster(IList list) : base(list) {}
		public ChallengeWarFieldScoreRewardSetMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// Filters on SetID with GetAllMatchedEntry, so a set spread over several rows comes back
		/// as all of them.
		/// </summary>
		public List<ChallengeWarFieldScoreRewardSetMasterEntry> FindAllBySetID(uint setID)
		{
			return GetAllMatchedEntry<ChallengeWarFieldScoreRewardSetMasterEntry>(e => e.SetID == setID);
		}
}
}
