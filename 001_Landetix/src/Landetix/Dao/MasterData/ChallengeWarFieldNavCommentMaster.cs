using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldNavCommentMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldNavCommentMasterEntry>
	{
		public ChallengeWarFieldNavCommentMaster(IList list) : base(list) {}
		public ChallengeWarFieldNavCommentMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The group's comment for a rank: the one with the tightest rank limit the rank is within,
		/// else the one without a limit (also for a player without rank); null when the group has none.
		/// </summary>
		public ChallengeWarFieldNavCommentMasterEntry FindByGroupAndRank(uint group, int? rank)
		{
			List<ChallengeWarFieldNavCommentMasterEntry> entries = GetAllMatchedEntry<ChallengeWarFieldNavCommentMasterEntry>(e => e.Group == group
				&& (e.MaxRank == null || (rank != null && rank <= e.MaxRank)));
			entries.Sort((a, b) => (a.MaxRank ?? int.MaxValue).CompareTo(b.MaxRank ?? int.MaxValue));
			return entries.Count == 0 ? null : entries[0];
		}
	}
}
