using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioCutSceneShotMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioCutSceneShotMasterEntry() {}

		public ScenarioCutSceneShotMasterEntry(IDictionary dict) : base(dict) {}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
		}
	}
}
