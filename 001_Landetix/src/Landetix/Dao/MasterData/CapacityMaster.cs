/*
 * Holds the capacity rows as CapacityMasterEntry items, built from a list or a dictionary and
 * given no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CapacityMaster : TeldaRel.Transaction.ImmutableDaoBase<CapacityMasterEntry>
	{
		public CapacityMaster(IList list) : base(list) {}
		public CapacityMaster(IDictionary dict) : base(dict) {}

	}
}
