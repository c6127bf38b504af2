using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GlobalConfigMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GlobalConfigMasterEntry() {}

		public GlobalConfigMasterEntry(IDictionary dict) : base(dict) {}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
		}
	}
}
