/*
 * Table of RmcEventPeriodDataEntry rows. Both constructors forward their argument unchanged to
 * RmcBoumaruDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcEventPeriodData : RmcBoumaruDataBase<RmcEventPeriodDataEntry>
	{
		public RmcEventPeriodData(IList list) : base(list) {}
		public RmcEventPeriodData(IDictionary dict) : base(dict) {}

	}
}
