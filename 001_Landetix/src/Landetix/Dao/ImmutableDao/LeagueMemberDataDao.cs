using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	/// <summary> The rank match league members; RmcLeagueMemberData is the same DAO under its other name. </summary>
	public class LeagueMemberDataDao : RmcBoumaruDataBase<RmcLeagueMemberDataEntry>
	{
		public LeagueMemberDataDao(IList list) : base(list) {}
		public LeagueMemberDataDao(IDictionary dict) : base(dict) {}

	}
}
