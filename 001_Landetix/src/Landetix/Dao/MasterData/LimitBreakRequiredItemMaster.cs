/*
 * A typed table of LimitBreakRequiredItemMasterEntry rows with a lookup that returns every row of
 * a given group ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakRequiredItemMaster : TeldaRel.Transaction.ImmutableDaoBase<LimitBreakRequiredItemMasterEntry>
	{
		public LimitBreakRequiredItemMaster(IList list) : base(list) {}
		public LimitBreakRequiredItemMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Every row that shares the group is returned, and each one has its own Level and item
		/// list.
		/// </summary>
		public List<LimitBreakRequiredItemMasterEntry> FindByGroupID(uint groupID)
		{
			return GetAllMatchedEntry<LimitBreakRequiredItemMasterEntry>(e => e.GroupID == groupID);
		}

	}
}
