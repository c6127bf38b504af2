/*
 * Holds war field rows and finds those of a scenario: all of them, or the one with the largest or
 * smallest ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldMasterEntry>
	{
		public WarFieldMaster(IList list) : base(list) {}
		public WarFieldMaster(IDictionary dict) : base(dict) {}

		public List<WarFieldMasterEntry> FindAllByScenarioID(uint scenarioID)
		{
			return GetAllMatchedEntry<WarFieldMasterEntry>(e => e.ScenarioID == scenarioID);
		}

		/// <summary>
		/// Sorts the scenario's entries by ascending ID and takes the last. For IDs 7, 3 and 12 it
		/// returns 12, and it returns null when the scenario has none.
		/// </summary>
		public WarFieldMasterEntry GetBiggestByScenarioID(uint scenarioID)
		{
			List<WarFieldMasterEntry> entries = FindAllByScenarioID(scenarioID);
			entries.Sort((a, b) => a.ID.CompareTo(b.ID));
			return entries.Count > 0 ? entries[entries.Count - 1] : null;
		}

		/// <summary>
		/// Uses the same ascending sort but takes the first entry. For IDs 7, 3 and 12 it returns
		/// 3, and it returns null for a scenario without entries.
		/// </summary>
		public WarFieldMasterEntry GetSmallestByScenarioID(uint scenarioID)
		{
			List<WarFieldMasterEntry> entries = FindAllByScenarioID(scenarioID);
			entries.Sort((a, b) => a.ID.CompareTo(b.ID));
			return entries.Count > 0 ? entries[0] : null;
		}

	}
}
