/*
 * Holds the user's virtual currency balances as UserVirtualCurrencyEntry items in a mutable base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserVirtualCurrency : TeldaRel.Transaction.MutableDaoBase<UserVirtualCurrencyEntry>
	{
		public UserVirtualCurrency(IList list) : base(list) {}
		public UserVirtualCurrency(IDictionary dict) : base(dict) {}


	}
}
