/*
 * Answers scenario queries over the immutable scenario table: by ID, by type, by world, and the
 * lowest or highest ID within a world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioMaster : TeldaRel.Transaction.ImmutableDaoBase<ScenarioMasterEntry>
	{
		public ScenarioMaster(IList list) : base(list) {}
		public ScenarioMaster(IDictionary dict) : base(dict) {}

		public List<ScenarioMasterEntry> GetAllHasWorldID()
		{
			return GetAllMatchedEntry<ScenarioMasterEntry>(e => e.WorldID != 0);
		}

		/// <summary>
		/// Sorts the world's scenarios by ascending ID and takes the last one. With IDs 12, 5 and 9
		/// the result is 12, and a world with no scenarios gives null.
		/// </summary>
		public ScenarioMasterEntry GetBiggestScenarioByWorldID(uint worldID)
		{
			List<ScenarioMasterEntry> entries = GetByWorldID(worldID);
			entries.Sort((a, b) => a.ID.CompareTo(b.ID));
			return entries.Count > 0 ? entries[entries.Count - 1] : null;
		}

		public ScenarioMasterEntry GetByScenarioID(uint scenarioID)
		{
			return GetFirstMatchedEntry<ScenarioMasterEntry>(e => e.ID == scenarioID);
		}

		/// <summary>
		/// ScenarioType is nullable on the entry, so rows with a null type never equal the given
		/// type and are left out.
		/// </summary>
		public List<ScenarioMasterEntry> GetByScenarioType(ScenarioTypeName scenarioType)
		{
			return GetAllMatchedEntry<ScenarioMasterEntry>(e => e.ScenarioType == scenarioType);
		}

		public List<ScenarioMasterEntry> GetByWorldID(uint worldID)
		{
			return GetAllMatchedEntry<ScenarioMasterEntry>(e => e.WorldID == worldID);
		}

		/// <summary>
		/// Uses the same sort as GetBiggestScenarioByWorldID but takes the first entry, so IDs 12,
		/// 5 and 9 give 5. A world with no scenarios gives null.
		/// </summary>
		public ScenarioMasterEntry GetSmallestScenarioByWorldID(uint worldID)
		{
			List<ScenarioMasterEntry> entries = GetByWorldID(worldID);
			entries.Sort((a, b) => a.ID.CompareTo(b.ID));
			return entries.Count > 0 ? entries[0] : null;
		}

	}
}
