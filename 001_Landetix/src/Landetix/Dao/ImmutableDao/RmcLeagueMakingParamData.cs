/*
 * Table of RmcLeagueMakingParamDataEntry rows. Its constructors pass a row list or one dictionary
 * to RmcBoumaruDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcLeagueMakingParamData : RmcBoumaruDataBase<RmcLeagueMakingParamDataEntry>
	{
		public RmcLeagueMakingParamData(IList list) : base(list) {}
		public RmcLeagueMakingParamData(IDictionary dict) : base(dict) {}

	}
}
