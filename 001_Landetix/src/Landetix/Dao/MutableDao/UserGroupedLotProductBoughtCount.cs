/*
 * Holds the user's bought counts per lot product group as UserGroupedLotProductBoughtCountEntry
 * items in a mutable base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserGroupedLotProductBoughtCount : TeldaRel.Transaction.MutableDaoBase<UserGroupedLotProductBoughtCountEntry>
	{
		public UserGroupedLotProductBoughtCount(IList list) : base(list) {}
		public UserGroupedLotProductBoughtCount(IDictionary dict) : base(dict) {}

	}
}
