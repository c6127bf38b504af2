/*
 * Holds WarFieldBattleBGMMasterEntry rows and returns every one whose WarFieldID equals a given
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldBattleBGMMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldBattleBGMMasterEntry>
	{
		public WarFieldBattleBGMMaster(IList list) : base(list) {}
		public WarFieldBattleBGMMaster(IDictionary dict) : base(dict) {}

		public List<WarFieldBattleBGMMasterEntry> FindAllByWarFieldID(uint warFieldID)
		{
			// Several rows can share a war field, so the result is a list rather than a single
			// entry.
			return GetAllMatchedEntry<WarFieldBattleBGMMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	}
}
