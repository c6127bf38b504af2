/*
 * Finds the schedule rows that apply to one scenario and one schedule target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioScheduleMaster : TeldaRel.Transaction.ImmutableDaoBase<ScenarioScheduleMasterEntry>
	{
		public ScenarioScheduleMaster(IList list) : base(list) {}
		public ScenarioScheduleMaster(IDictionary dict) : base(dict) {}

		public List<ScenarioScheduleMasterEntry> FindByScenarioIDAndScheduleTarget(uint scenarioID, ScheduleTarget target)
		{
			// The entry keeps ScheduleTarget as a raw int, so the enum is cast to int for the
			// comparison. Every matching row is returned.
			return GetAllMatchedEntry<ScenarioScheduleMasterEntry>(e => e.ScenarioID == scenarioID && e.ScheduleTarget == (int)target);
		}

	}
}
