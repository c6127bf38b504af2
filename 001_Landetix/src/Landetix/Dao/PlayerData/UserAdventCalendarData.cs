/*
 * Holds the user's advent calendar rows as UserAdventCalendarDataEntry items in a mutable base,
 * adding nothing of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserAdventCalendarData : TeldaRel.Transaction.MutableDaoBase<UserAdventCalendarDataEntry>
	{
		public UserAdventCalendarData(IList list) : base(list) {}
		public UserAdventCalendarData(IDictionary dict) : base(dict) {}

	}
}
