using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserBlackListDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserBlackListDataEntry() {}

		public UserBlackListDataEntry(IDictionary dict) : base(dict) {}

		public void ResetStatus(long arg0, int arg1)
		{
			throw new NotImplementedException();
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
		}
	}
}
