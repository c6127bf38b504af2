using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMaster : TeldaRel.Transaction.ImmutableDaoBase<RankMasterEntry>
	{
		public RankMaster(IList list) : base(list) {}
		public RankMaster(IDictionary dict) : base(dict) {}

		public int MaxRank { get; private set; }

		public RankMasterEntry FindFromHonor(int arg0)
		{
			throw new NotImplementedException();
		}

		public RankMasterEntry FindFromRank(int arg0)
		{
			throw new NotImplementedException();
		}

	}
}
