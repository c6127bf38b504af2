/*
 * Finds the PvP event definition row for a given event ID in the immutable table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventMasterEntry>
	{
		public PvpEventMaster(IList list) : base(list) {}
		public PvpEventMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// EventID is unsigned on the entry, so the comparison widens both sides to long, and a
		/// negative eventID never matches.
		/// </summary>
		public PvpEventMasterEntry FindByEventID(int eventID)
		{
			return GetFirstMatchedEntry<PvpEventMasterEntry>(e => e.EventID == eventID);
		}

	}
}
