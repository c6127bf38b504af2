using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcMiscData : TeldaRel.Transaction.ImmutableDaoBase<RmcMiscDataEntry>
	{
		public RmcMiscData(IList list) : base(list) {}
		public RmcMiscData(IDictionary dict) : base(dict) {}

		public float GetParamFloat(string arg0)
		{
			throw new NotImplementedException();
		}

		public int GetParamInt(string arg0)
		{
			throw new NotImplementedException();
		}

		public long GetParamLong(string arg0)
		{
			throw new NotImplementedException();
		}

		public uint GetParamUint(string arg0)
		{
			throw new NotImplementedException();
		}

	}
}
