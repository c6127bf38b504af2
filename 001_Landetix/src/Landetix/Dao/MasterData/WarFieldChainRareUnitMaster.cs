/*
 * Holds the chain rare unit rows, passing an IList or an IDictionary of rows straight to
 * ImmutableDaoBase; it adds no lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldChainRareUnitMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldChainRareUnitMasterEntry>
	{
		public WarFieldChainRareUnitMaster(IList list) : base(list) {}
		public WarFieldChainRareUnitMaster(IDictionary dict) : base(dict) {}

	}
}
