/*
 * Holds the enemy unit set condition rows, passing either an IList or an IDictionary of rows
 * straight to ImmutableDaoBase; it adds no lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainEnemyUnitSetConditionMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainEnemyUnitSetConditionMasterEntry>
	{
		public WarFieldChainEnemyUnitSetConditionMaster(IList list) : base(list) {}
		public WarFieldChainEnemyUnitSetConditionMaster(IDictionary dict) : base(dict) {}

	}
}
