/*
 * Holds the ranking reward rows and returns, for one event, every row whose EventID matches, so a
 * caller gets all of that event's rank bands at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EventRankingRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<EventRankingRewardMasterEntry>
	{
		public EventRankingRewardMaster(IList list) : base(list) {}
		public EventRankingRewardMaster(IDictionary dict) : base(dict) {}

	

		/// <summary>
		/// Takes an int, the same type as the entry's EventID.
		/// </summary>
		public List<EventRankingRewardMasterEntry> FindAllByEventID(int eventID)
		{
			return GetAllMatchedEntry<EventRankingRewardMasterEntry>(e => e.EventID == eventID);
		}
}
}
