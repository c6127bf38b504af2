using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckCharacterData : TeldaRel.Transaction.MutableDaoBase<UserDeckCharacterDataEntry>
	{
		public UserDeckCharacterData(IList list) : base(list) {}
		public UserDeckCharacterData(IDictionary dict) : base(dict) {}

		public UserDeckCharacterDataEntry GetOrInit(byte arg0, byte arg1, byte arg2)
		{
			throw new NotImplementedException();
		}

	}
}
