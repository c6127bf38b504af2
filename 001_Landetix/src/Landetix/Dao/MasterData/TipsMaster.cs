/*
 * Holds TipsMasterEntry rows and returns every tip whose TargetSceneName equals a given scene
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TipsMaster : TeldaRel.Transaction.ImmutableDaoBase<TipsMasterEntry>
	{
		public TipsMaster(IList list) : base(list) {}
		public TipsMaster(IDictionary dict) : base(dict) {}

		public List<TipsMasterEntry> FindAllByTargetSceneName(string sceneName)
		{
			// The string == here is an ordinal, case-sensitive comparison, so "Home" does not
			// match "home".
			return GetAllMatchedEntry<TipsMasterEntry>(e => e.TargetSceneName == sceneName);
		}

	}
}
