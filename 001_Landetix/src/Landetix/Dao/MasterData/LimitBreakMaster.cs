/*
 * A typed table of LimitBreakMasterEntry rows with a lookup that returns every row starting from a
 * given character ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakMaster : TeldaRel.Transaction.ImmutableDaoBase<LimitBreakMasterEntry>
	{
		public LimitBreakMaster(IList list) : base(list) {}
		public LimitBreakMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// All matching rows are returned, not just the first, so one character may have several
		/// limit break rows.
		/// </summary>
		public List<LimitBreakMasterEntry> FindByFromCharacterID(uint characterID)
		{
			return GetAllMatchedEntry<LimitBreakMasterEntry>(e => e.FromCharacterID == characterID);
		}

	}
}
