/*
 * Lists the characters placed in one scenario ending.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	public class ScenarioEndingCharacterMaster : TeldaRel.Transaction.ImmutableDaoBase<ScenarioEndingCharacterMasterEntry>
	{
		public ScenarioEndingCharacterMaster(IList list) : base(list) {}
		public ScenarioEndingCharacterMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns every character row of the ending in base scan order. Nothing here sorts by
		/// Depth, so callers that want rows ordered by depth must sort them.
		/// </summary>
		public List<ScenarioEndingCharacterMasterEntry> FindByScenarioEndingID(uint scenarioEndingID)
		{
			return GetAllMatchedEntry<ScenarioEndingCharacterMasterEntry>(e => e.ScenarioEndingID == scenarioEndingID);
		}
	}
}
