using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LoadingTipsMaster : TeldaRel.Transaction.ImmutableDaoBase<LoadingTipsMasterEntry>
	{
		public LoadingTipsMaster(IList list) : base(list) {}
		public LoadingTipsMaster(IDictionary dict) : base(dict) {}

		public List<LoadingTipsMasterEntry> FindByMonthAndDay(uint arg0, uint arg1)
		{
			throw new NotImplementedException();
		}

		public List<LoadingTipsMasterEntry> FindGeneralText()
		{
			throw new NotImplementedException();
		}

	}
}
