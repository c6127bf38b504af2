/*
 * Finds a ranking definition either by its event ID or by its string key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankingMaster : TeldaRel.Transaction.ImmutableDaoBase<RankingMasterEntry>
	{
		public RankingMaster(IList list) : base(list) {}
		public RankingMaster(IDictionary dict) : base(dict) {}

		public RankingMasterEntry FindByEventID(int eventID)
		{
			return GetFirstMatchedEntry<RankingMasterEntry>(e => e.EventID == eventID);
		}

		/// <summary>
		/// Key matching uses ordinary string equality, so it is exact and case-sensitive, and only
		/// the first matching row is returned.
		/// </summary>
		public RankingMasterEntry FindByKey(string key)
		{
			return GetFirstMatchedEntry<RankingMasterEntry>(e => e.Key == key);
		}

	}
}
