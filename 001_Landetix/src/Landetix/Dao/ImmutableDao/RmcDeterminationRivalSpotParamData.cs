/*
 * Table of RmcDeterminationRivalSpotParamDataEntry rows. It adds nothing of its own and passes a
 * row list or one dictionary to RmcBoumaruDataBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcDeterminationRivalSpotParamData : RmcBoumaruDataBase<RmcDeterminationRivalSpotParamDataEntry>
	{
		public RmcDeterminationRivalSpotParamData(IList list) : base(list) {}
		public RmcDeterminationRivalSpotParamData(IDictionary dict) : base(dict) {}

	}
}
