/*
 * Finds the rank match event row, which carries its scenario ID, for a given event ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchEventMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMatchEventMasterEntry>
	{
		public RankMatchEventMaster(IList list) : base(list) {}
		public RankMatchEventMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The parameter is unsigned like the entry's EventID, so the comparison is a plain uint
		/// match with no widening.
		/// </summary>
		public RankMatchEventMasterEntry FindByEventID(uint eventID)
		{
			return GetFirstMatchedEntry<RankMatchEventMasterEntry>(e => e.EventID == eventID);
		}

	}
}
