/*
 * Table of RmcFevertimePeriodDataEntry rows, built from a row list or one dictionary by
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
	public class RmcFevertimePeriodData : RmcBoumaruDataBase<RmcFevertimePeriodDataEntry>
	{
		public RmcFevertimePeriodData(IList list) : base(list) {}
		public RmcFevertimePeriodData(IDictionary dict) : base(dict) {}

	}
}
