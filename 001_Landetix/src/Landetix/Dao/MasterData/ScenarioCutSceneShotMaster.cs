/*
 * Binds CutSceneShotMasterBase to the scenario shot entry type. All loading and lookups come from
 * that base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioCutSceneShotMaster : CutSceneShotMasterBase<ScenarioCutSceneShotMasterEntry>
	{
		public ScenarioCutSceneShotMaster(IList list) : base(list) {}
		public ScenarioCutSceneShotMaster(IDictionary dict) : base(dict) {}

	}
}
