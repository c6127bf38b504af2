/*
 * Member table built on LeagueMemberDataDao. Its constructors forward a row list or one dictionary
 * unchanged to that base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcLeagueMemberData : LeagueMemberDataDao
	{
		public RmcLeagueMemberData(IList list) : base(list) {}
		public RmcLeagueMemberData(IDictionary dict) : base(dict) {}

	}
}
