using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class LeagueMemberDataDao : TeldaRel.Transaction.ImmutableDaoBase<LeagueMemberDataDaoEntry>
	{
		public LeagueMemberDataDao(IList list) : base(list) {}
		public LeagueMemberDataDao(IDictionary dict) : base(dict) {}

	}
}
