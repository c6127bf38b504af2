using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchEventBgMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMatchEventBgMasterEntry>
	{
		public RankMatchEventBgMaster(IList list) : base(list) {}
		public RankMatchEventBgMaster(IDictionary dict) : base(dict) {}

		public void FindByEventID(int arg0)
		{
			throw new NotImplementedException();
		}

	}
}
