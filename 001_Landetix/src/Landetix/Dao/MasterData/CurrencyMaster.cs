/*
 * Holds the currency rows, each with a name, a description and a maximum count, and adds no
 * lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CurrencyMaster : TeldaRel.Transaction.ImmutableDaoBase<CurrencyMasterEntry>
	{
		public CurrencyMaster(IList list) : base(list) {}
		public CurrencyMaster(IDictionary dict) : base(dict) {}

	}
}
