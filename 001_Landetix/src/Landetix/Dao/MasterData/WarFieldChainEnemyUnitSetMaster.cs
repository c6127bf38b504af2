/*
 * Holds the rows that tie enemy unit sets to enemy units, built by passing an IList or an
 * IDictionary to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainEnemyUnitSetMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainEnemyUnitSetMasterEntry>
	{
		public WarFieldChainEnemyUnitSetMaster(IList list) : base(list) {}
		public WarFieldChainEnemyUnitSetMaster(IDictionary dict) : base(dict) {}

	}
}
