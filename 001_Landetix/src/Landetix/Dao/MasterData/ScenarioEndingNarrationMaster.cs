/*
 * Lists the narration clips of one scenario ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioEndingNarrationMaster : TeldaRel.Transaction.ImmutableDaoBase<ScenarioEndingNarrationMasterEntry>
	{
		public ScenarioEndingNarrationMaster(IList list) : base(list) {}
		public ScenarioEndingNarrationMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns all rows of the ending in base scan order. Nothing sorts them by StartTime, so
		/// callers that need playback order must sort them.
		/// </summary>
		public List<ScenarioEndingNarrationMasterEntry> FindFromScenarioEndingID(uint scenarioEndingID)
		{
			return GetAllMatchedEntry<ScenarioEndingNarrationMasterEntry>(e => e.ScenarioEndingID == scenarioEndingID);
		}

	}
}
