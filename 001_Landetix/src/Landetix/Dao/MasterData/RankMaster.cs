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

		public int MaxRank { get; private set; }

		public RankMasterEntry FindFromHonor(int honor)
		{
			// The highest rank whose required honor has been reached.
			RankMasterEntry found = null;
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
