/*
 * Lists the gift rows tied to one range of one PvP event, linking a range number like the one in
 * the point-range table to gift IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRangeRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventPointRangeRewardMasterEntry>
	{
		public PvpEventPointRangeRewardMaster(IList list) : base(list) {}
		public PvpEventPointRangeRewardMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns every row that matches both event and range, because one range can carry several
		/// gifts, each in its own row.
		/// </summary>
		public List<PvpEventPointRangeRewardMasterEntry> FindAllByEventIDAndRange(int eventID, int range)
		{
			return GetAllMatchedEntry<PvpEventPointRangeRewardMasterEntry>(e => e.EventID == eventID && e.Range == range);
		}

	}
}
