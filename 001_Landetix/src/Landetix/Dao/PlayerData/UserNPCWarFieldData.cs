/*
 * Holds the player's NPC war field records, one per scenario, with a lookup by scenario ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserNPCWarFieldData : TeldaRel.Transaction.MutableDaoBase<UserNPCWarFieldDataEntry>
	{
		public UserNPCWarFieldData(IList list) : base(list) {}
		public UserNPCWarFieldData(IDictionary dict) : base(dict) {}

		public UserNPCWarFieldDataEntry FindByScenarioID(uint scenarioID)
		{
			// The first entry whose ScenarioID matches is returned; the result when nothing
			// matches is left to GetFirstMatchedEntry.
			return GetFirstMatchedEntry<UserNPCWarFieldDataEntry>(e => e.ScenarioID == scenarioID);
		}

	}
}
