/*
 * A typed table of NPCWarFieldMasterEntry rows that form chains through NextWarFieldID, grouped by
 * scenario and range. The lookups find the rows of one range, a single war field, the head of a
 * range's chain, and the head of the lowest range in a scenario.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldMaster : TeldaRel.Transaction.ImmutableDaoBase<NPCWarFieldMasterEntry>
	{
		public NPCWarFieldMaster(IList list) : base(list) {}
		public NPCWarFieldMaster(IDictionary dict) : base(dict) {}

		public List<NPCWarFieldMasterEntry> FindByScenarioIDAndRange(uint scenarioID, uint range)
		{
			return GetAllMatchedEntry<NPCWarFieldMasterEntry>(e => e.ScenarioID == scenarioID && e.Range == range);
		}

		/// <summary>
		/// Returns only the first row that carries this war field ID.
		/// </summary>
		public NPCWarFieldMasterEntry FindByWarFieldID(uint warFieldID)
		{
			return GetFirstMatchedEntry<NPCWarFieldMasterEntry>(e => e.WarFieldID == warFieldID);
		}

		public NPCWarFieldMasterEntry FindFirstWarFieldByRange(uint scenarioID, uint range)
		{
			// The first war field of a range is the one no other war field of that range leads to.
			List<NPCWarFieldMasterEntry> entries = FindByScenarioIDAndRange(scenarioID, range);
			// An entry whose NextWarFieldID equals its own WarFieldID also counts as pointed to.
			// With entries 10→11, 11→12 and 12→0 the head is 10, and if every entry is pointed to,
			// List.Find returns null.
			return entries.Find(e => !entries.Exists(other => other.NextWarFieldID == e.WarFieldID));
		}

		public NPCWarFieldMasterEntry GetFirstWarField(uint scenarioID)
		{
			NPCWarFieldMasterEntry first = null;
			foreach (NPCWarFieldMasterEntry entry in GetAllMatchedEntry<NPCWarFieldMasterEntry>(e => e.ScenarioID == scenarioID))
			{
				// Only a strictly lower Range starts a new head search. Ranges 2, 1, 1, 3 search
				// range 2 and then range 1, and return the head of range 1. A scenario with no
				// rows returns null.
				if (first == null || entry.Range < first.Range)
				{
					first = FindFirstWarFieldByRange(scenarioID, entry.Range);
				}
			}
			return first;
		}

	}
}
