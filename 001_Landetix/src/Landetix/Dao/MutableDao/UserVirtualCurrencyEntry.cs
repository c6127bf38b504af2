/*
 * Holds one virtual currency balance: the currency's ID and its total, which callers may change.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserVirtualCurrencyEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserVirtualCurrencyEntry() {}

		public UserVirtualCurrencyEntry(IDictionary dict) : base(dict) {}

		public int CurrencyID { get; private set; }

		public uint Total { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CurrencyID = Convert.ToInt32(dict["id"]); // the balances name their currency by "id"
			// Total goes through Convert.ToUInt32, which throws on a negative total.
			Total = Convert.ToUInt32(dict["total"]);
		}
	}
}
