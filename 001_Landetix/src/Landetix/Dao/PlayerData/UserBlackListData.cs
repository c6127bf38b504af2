using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserBlackListData : TeldaRel.Transaction.MutableDaoBase<UserBlackListDataEntry>
	{
		public UserBlackListData(IList list) : base(list) {}
		public UserBlackListData(IDictionary dict) : base(dict) {}

		public List<uint> GetCurrentEventUserIDList(uint arg0, bool arg1)
		{
			throw new NotImplementedException();
		}

		public void SetAllDirtySendStatus(uint arg0, int arg1)
		{
			throw new NotImplementedException();
		}

	

		public Landetix.Dao.PlayerData.UserBlackListDataEntry FindByEventUserData(uint arg0, uint arg1)
		{
			throw new NotImplementedException();
		}

		public bool IsCurrentContainsPlayer(uint arg0, uint arg1)
		{
			throw new NotImplementedException();
		}
}
}
