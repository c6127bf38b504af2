/*
 * Holds the consumption item rows and adds no queries beyond those inherited from
 * ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ConsumptionItemMaster : TeldaRel.Transaction.ImmutableDaoBase<ConsumptionItemMasterEntry>
	{
		public ConsumptionItemMaster(IList list) : base(list) {}
		public ConsumptionItemMaster(IDictionary dict) : base(dict) {}

	}
}
