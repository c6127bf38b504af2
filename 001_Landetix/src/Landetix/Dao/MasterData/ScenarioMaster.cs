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
			throw new NotImplementedException();
		}

		public ScenarioMasterEntry GetBiggestScenarioByWorldID(uint arg0)
		{
			throw new NotImplementedException();
		}

		public ScenarioMasterEntry GetByScenarioID()
		{
			throw new NotImplementedException();
		}

		public List<ScenarioMasterEntry> GetByScenarioType(Landetix.Dao.MasterData.ScenarioTypeName arg0)
		{
			return GetAllMatchedEntry<ScenarioMasterEntry>(e => e.ScenarioType == arg0);
		}

		public List<ScenarioMasterEntry> GetByWorldID(uint arg0)
		{
			return GetAllMatchedEntry<ScenarioMasterEntry>(e => e.WorldID == arg0);
		}

		public ScenarioMasterEntry GetSmallestScenarioByWorldID(uint arg0)
		{
			throw new NotImplementedException();
		}

	}
}
