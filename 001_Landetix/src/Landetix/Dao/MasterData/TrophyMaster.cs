/*
 * Holds TrophyMasterEntry rows and lists the trophies whose EventID equals a given id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TrophyMaster : TeldaRel.Transaction.ImmutableDaoBase<TrophyMasterEntry>
	{
		public TrophyMaster(IList list) : base(list) {}
		public TrophyMaster(IDictionary dict) : base(dict) {}

		public List<TrophyMasterEntry> FindAllByEventID(int eventID)
		{
			// The match is exact equality on a signed int. There is no range or scheme test, so
			// EventScheme plays no part in the selection.
			return GetAllMatchedEntry<TrophyMasterEntry>(e => e.EventID == eventID);
		}

	}
}
