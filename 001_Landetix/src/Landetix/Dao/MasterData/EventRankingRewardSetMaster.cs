/*
 * Holds reward set rows and gathers every row that shares one set ID, so a single set can list
 * several gifts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventRankingRewardSetMaster : TeldaRel.Transaction.ImmutableDaoBase<EventRankingRewardSetMasterEntry>
	{
		public EventRankingRewardSetMaster(IList list) : base(list) {}
		public EventRankingRewardSetMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// The uint argument compares directly with the entry's uint SetID, so no widening happens.
		/// </summary>
		public List<EventRankingRewardSetMasterEntry> FindAllBySetID(uint setID)
		{
			return GetAllMatchedEntry<EventRankingRewardSetMasterEntry>(e => e.SetID == setID);
		}
}
}
