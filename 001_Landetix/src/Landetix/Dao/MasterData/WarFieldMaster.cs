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

		public List<WarFieldMasterEntry> FindAllByScenarioID(uint arg0)
		{
			return GetAllMatchedEntry<WarFieldMasterEntry>(e => e.ScenarioID == arg0);
		}

		public WarFieldMasterEntry GetBiggestByScenarioID()
		{
			throw new NotImplementedException();
		}

		public WarFieldMasterEntry GetSmallestByScenarioID()
		{
			throw new NotImplementedException();
		}

	}
}
