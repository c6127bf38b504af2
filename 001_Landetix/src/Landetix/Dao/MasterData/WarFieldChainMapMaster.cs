/*
 * Holds the chain map rows, handing the IList or IDictionary it is given to ImmutableDaoBase
 * without adding lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainMapMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainMapMasterEntry>
	{
		public WarFieldChainMapMaster(IList list) : base(list) {}
		public WarFieldChainMapMaster(IDictionary dict) : base(dict) {}

	}
}
