/*
 * Holds war field enemy rows and fetches those whose IDs appear in a given list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEnemyMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldEnemyMasterEntry>
	{
		public WarFieldEnemyMaster(IList list) : base(list) {}
		public WarFieldEnemyMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// List.Contains scans ids for every entry. Repeats or order in ids do not change which
		/// entries match.
		/// </summary>
		public List<WarFieldEnemyMasterEntry> FindAllByIDs(List<uint> ids)
		{
			return GetAllMatchedEntry<WarFieldEnemyMasterEntry>(e => ids.Contains(e.ID));
		}

	}
}
