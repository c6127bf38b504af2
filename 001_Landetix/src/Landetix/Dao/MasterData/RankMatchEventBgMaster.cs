/*
 * Finds the background row of a rank match event by its event ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchEventBgMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMatchEventBgMasterEntry>
	{
		public RankMatchEventBgMaster(IList list) : base(list) {}
		public RankMatchEventBgMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Only the event ID is matched, with no range key, so any later rows for the same event
		/// are never reached.
		/// </summary>
		public RankMatchEventBgMasterEntry FindByEventID(int eventID)
		{
			return GetFirstMatchedEntry<RankMatchEventBgMasterEntry>(e => e.EventID == eventID);
		}

	}
}
