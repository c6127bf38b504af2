/*
 * Table of RmcTermRewardDataEntry rows, forwarded unchanged to RmcBoumaruDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcTermRewardData : RmcBoumaruDataBase<RmcTermRewardDataEntry>
	{
		public RmcTermRewardData(IList list) : base(list) {}
		public RmcTermRewardData(IDictionary dict) : base(dict) {}

	}
}
