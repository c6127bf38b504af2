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

	}
}
