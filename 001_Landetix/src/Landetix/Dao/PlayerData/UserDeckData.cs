using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckData : TeldaRel.Transaction.MutableDaoBase<UserDeckDataEntry>
	{
		public UserDeckData(IList list) : base(list) {}
		public UserDeckData(IDictionary dict) : base(dict) {}

		public UserDeckDataEntry FindOrInit(byte arg0)
		{
			throw new NotImplementedException();
		}

	}
}
