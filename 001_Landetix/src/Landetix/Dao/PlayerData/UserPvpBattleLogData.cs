using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserPvpBattleLogData : TeldaRel.Transaction.MutableDaoBase<UserPvpBattleLogDataEntry>
	{
		public UserPvpBattleLogData(IList list) : base(list) {}
		public UserPvpBattleLogData(IDictionary dict) : base(dict) {}

	

		public bool HasEntry()
		{
			throw new NotImplementedException();
		}

		public void Insert(int arg0, int? arg1, int arg2, bool arg3, long arg4)
		{
			throw new NotImplementedException();
		}

		public void Purge(uint arg0, long? arg1)
		{
			throw new NotImplementedException();
		}
}
}
