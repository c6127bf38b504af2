/*
 * Table of RmcMatchMakingBasicRateDataEntry rows. Both constructors hand their argument to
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
	public class RmcMatchMakingBasicRateData : RmcBoumaruDataBase<RmcMatchMakingBasicRateDataEntry>
	{
		public RmcMatchMakingBasicRateData(IList list) : base(list) {}
		public RmcMatchMakingBasicRateData(IDictionary dict) : base(dict) {}

	}
}
