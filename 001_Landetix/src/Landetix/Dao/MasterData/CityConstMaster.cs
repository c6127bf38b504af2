/*
 * Looks up string constants by key. FindFromKey returns the Value of the first entry with that
 * Key, or null when the lookup yields none, so the result must be null-checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityConstMaster : TeldaRel.Transaction.ImmutableDaoBase<CityConstMasterEntry>
	{
		public CityConstMaster(IList list) : base(list) {}
		public CityConstMaster(IDictionary dict) : base(dict) {}

		public string FindFromKey(string key)
		{
			CityConstMasterEntry entry = GetFirstMatchedEntry<CityConstMasterEntry>(e => e.Key == key);
			return entry != null ? entry.Value : null;
		}

	}
}
