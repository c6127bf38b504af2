/*
 * Holds the user's login bonus status as UserLoginBonusStatusEntry items in a mutable base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserLoginBonusStatus : TeldaRel.Transaction.MutableDaoBase<UserLoginBonusStatusEntry>
	{
		public UserLoginBonusStatus(IList list) : base(list) {}
		public UserLoginBonusStatus(IDictionary dict) : base(dict) {}

	}
}
