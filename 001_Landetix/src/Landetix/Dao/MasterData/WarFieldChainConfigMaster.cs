/*
 * Holds the chain configuration rows as WarFieldChainConfigMasterEntry objects, built by passing
 * either an IList or an IDictionary straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainConfigMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainConfigMasterEntry>
	{
		public WarFieldChainConfigMaster(IList list) : base(list) {}
		public WarFieldChainConfigMaster(IDictionary dict) : base(dict) {}

	}
}
