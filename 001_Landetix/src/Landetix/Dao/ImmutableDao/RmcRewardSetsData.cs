/*
 * Table of RmcRewardSetsDataEntry rows, passed as a list or one dictionary to RmcBoumaruDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcRewardSetsData : RmcBoumaruDataBase<RmcRewardSetsDataEntry>
	{
		public RmcRewardSetsData(IList list) : base(list) {}
		public RmcRewardSetsData(IDictionary dict) : base(dict) {}

	}
}
