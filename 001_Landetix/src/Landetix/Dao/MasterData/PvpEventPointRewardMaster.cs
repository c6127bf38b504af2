using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRewardMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventPointRewardMasterEntry>
	{
		public PvpEventPointRewardMaster(IList list) : base(list) {}
		public PvpEventPointRewardMaster(IDictionary dict) : base(dict) {}

		public void FindAllByEventIDAndMinPointAndMaxPoint(int arg0, int arg1, int arg2, List<int> arg3)
		{
			throw new NotImplementedException();
		}

		public PvpEventPointRewardMasterEntry FindNextByEventIDAndMinPoint(int arg0, int arg1, int arg2)
		{
			throw new NotImplementedException();
		}

	}
}
