/*
 * Holds TimeSkipJewelMasterEntry rows and picks the one whose Minutes is the smallest value that
 * is still at least the requested minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TimeSkipJewelMaster : TeldaRel.Transaction.ImmutableDaoBase<TimeSkipJewelMasterEntry>
	{
		public TimeSkipJewelMaster(IList list) : base(list) {}
		public TimeSkipJewelMaster(IDictionary dict) : base(dict) {}

		public TimeSkipJewelMasterEntry FindByMinutes(int minutes)
		{
			// The entry of the smallest span that covers the minutes left.
			TimeSkipJewelMasterEntry found = null;
			// Take entries of 30, 60 and 120 minutes. A request for 45 keeps 60 and 120 and
			// returns 60; 60 returns 60; 150 matches nothing and returns null. Among equal Minutes
			// the first one seen wins, because the test is strict.
			foreach (TimeSkipJewelMasterEntry entry in GetAllMatchedEntry<TimeSkipJewelMasterEntry>(e => minutes <= e.Minutes))
			{
				if (found == null || entry.Minutes < found.Minutes)
				{
					found = entry;
				}
			}
			return found;
		}

	}
}
