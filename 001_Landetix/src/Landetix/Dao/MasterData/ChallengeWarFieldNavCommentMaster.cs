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
		/// The group's comment for a rank: the one with the smallest rank limit at or above the rank,
		/// else one without a limit; an unranked player (null) gets only one without a limit.
		/// </summary>
		public ChallengeWarFieldNavCommentMasterEntry FindByGroupAndRank(uint group, int? rank)
		{
			return GetFirstMatchedEntry(
				e => e.Group == group && (e.MaxRank == null || (rank != null && rank.Value <= e.MaxRank.Value)),
				(a, b) => (a.MaxRank ?? int.MaxValue).CompareTo(b.MaxRank ?? int.MaxValue));
		}

	}
}
