using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankingMaster : TeldaRel.Transaction.ImmutableDaoBase<RankingMasterEntry>
	{
		public RankingMaster(IList list) : base(list) {}
		public RankingMaster(IDictionary dict) : base(dict) {}

		public RankingMasterEntry FindByEventID(int arg0)
		{
			throw new NotImplementedException();
		}

		public void FindByKey(string arg0)
		{
			throw new NotImplementedException();
		}

	}
}
