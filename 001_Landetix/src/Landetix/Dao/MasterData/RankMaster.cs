/*
 * Answers rank questions over the immutable rank table: the highest rank, the rank reached at a
 * given honor, and the row for a given rank number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMasterEntry>
	{
		public RankMaster(IList list) : base(list) {}
		public RankMaster(IDictionary dict) : base(dict) {}

		/// <summary> The highest rank the master holds. </summary>
		public int MaxRank
		{
			// Scans every entry on each read. Starting from 0 makes an empty table give 0, and
			// negative ranks never raise the result.
			get
			{
				int max = 0;
				foreach (RankMasterEntry entry in GetAllMatchedEntry<RankMasterEntry>(e => true))
				{
					max = Math.Max(max, (int)entry.Rank);
				}
				return max;
			}
		}

		public RankMasterEntry FindFromHonor(int honor)
		{
			// The highest rank whose required honor has been reached.
			RankMasterEntry found = null;
			// The strict less-than keeps the earliest row on a tie. With ranks 1, 2 and 3 needing
			// 0, 100 and 250 honor, honor 180 gives rank 2, and honor below every requirement
			// gives null.
			foreach (RankMasterEntry entry in GetAllMatchedEntry<RankMasterEntry>(e => e.RequiredHonor <= honor))
			{
				if (found == null || found.Rank < entry.Rank)
				{
					found = entry;
				}
			}
			return found;
		}

		public RankMasterEntry FindFromRank(int rank)
		{
			return GetFirstMatchedEntry<RankMasterEntry>(e => e.Rank == rank);
		}

	}
}
