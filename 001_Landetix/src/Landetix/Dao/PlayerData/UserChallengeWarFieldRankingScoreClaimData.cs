/*
 * Collection of challenge war field ranking score claims, with one lookup by string key on top of
 * the base container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingScoreClaimData : TeldaRel.Transaction.MutableDaoBase<UserChallengeWarFieldRankingScoreClaimDataEntry>
	{
		public UserChallengeWarFieldRankingScoreClaimData(IList list) : base(list) {}
		public UserChallengeWarFieldRankingScoreClaimData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns the first entry whose Key equals key by ordinal string comparison; with
		/// duplicate keys, the base container's order decides which one wins.
		/// </summary>
		public UserChallengeWarFieldRankingScoreClaimDataEntry FindByKey(string key)
		{
			return GetFirstMatchedEntry<UserChallengeWarFieldRankingScoreClaimDataEntry>(e => e.Key == key);
		}

	}
}
