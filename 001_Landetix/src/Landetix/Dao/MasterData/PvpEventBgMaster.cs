/*
 * Looks up PvP event background rows in the immutable base table, matching on event and range
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventBgMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventBgMasterEntry>
	{
		public PvpEventBgMaster(IList list) : base(list) {}
		public PvpEventBgMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Both keys must match; when several rows share a pair, only the first one the base scan
		/// yields is returned, and later rows for that pair are never reached.
		/// </summary>
		public PvpEventBgMasterEntry FindByEventIDAndRange(int eventID, int range)
		{
			return GetFirstMatchedEntry<PvpEventBgMasterEntry>(e => e.EventID == eventID && e.Range == range);
		}

	}
}
