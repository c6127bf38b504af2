/*
 * Returns all point-range rows for one PvP event from the immutable table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRangeMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventPointRangeMasterEntry>
	{
		public PvpEventPointRangeMaster(IList list) : base(list) {}
		public PvpEventPointRangeMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Results keep whatever order the base scan yields. Nothing here sorts by MinPoint, so
		/// callers that need ranges in point order must sort them.
		/// </summary>
		public List<PvpEventPointRangeMasterEntry> FindAllByEventID(int eventID)
		{
			return GetAllMatchedEntry<PvpEventPointRangeMasterEntry>(e => e.EventID == eventID);
		}

	}
}
