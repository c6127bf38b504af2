/*
 * Holds the chain weather rows as WarFieldChainWeatherMasterEntry objects, built from an IList or
 * an IDictionary through ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainWeatherMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainWeatherMasterEntry>
	{
		public WarFieldChainWeatherMaster(IList list) : base(list) {}
		public WarFieldChainWeatherMaster(IDictionary dict) : base(dict) {}

	}
}
