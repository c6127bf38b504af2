using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TimeSkipJewelMaster : TeldaRel.Transaction.ImmutableDaoBase<TimeSkipJewelMasterEntry>
	{
		public TimeSkipJewelMaster(IList list) : base(list) {}
		public TimeSkipJewelMaster(IDictionary dict) : base(dict) {}

		public TimeSkipJewelMasterEntry FindByMinutes(int arg0)
		{
			throw new NotImplementedException();
		}

	}
}
