/*
 * Holds the chain level rows as WarFieldChainLevelMasterEntry objects, built from an IList or an
 * IDictionary through ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainLevelMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainLevelMasterEntry>
	{
		public WarFieldChainLevelMaster(IList list) : base(list) {}
		public WarFieldChainLevelMaster(IDictionary dict) : base(dict) {}

	}
}
