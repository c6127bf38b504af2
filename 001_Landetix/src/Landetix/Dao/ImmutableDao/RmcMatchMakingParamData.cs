/*
 * Table of RmcMatchMakingParamDataEntry rows, forwarded as a list or one dictionary to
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
	public class RmcMatchMakingParamData : RmcBoumaruDataBase<RmcMatchMakingParamDataEntry>
	{
		public RmcMatchMakingParamData(IList list) : base(list) {}
		public RmcMatchMakingParamData(IDictionary dict) : base(dict) {}

	}
}
