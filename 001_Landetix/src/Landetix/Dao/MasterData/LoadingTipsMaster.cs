/*
 * A typed table of LoadingTipsMasterEntry rows with two lookups. One finds the tips for an exact
 * month and day, and the other finds the tips with no date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LoadingTipsMaster : TeldaRel.Transaction.ImmutableDaoBase<LoadingTipsMasterEntry>
	{
		public LoadingTipsMaster(IList list) : base(list) {}
		public LoadingTipsMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Both values must match exactly. No range is checked, so passing month 0 and day 0
		/// returns the same rows as FindGeneralText.
		/// </summary>
		public List<LoadingTipsMasterEntry> FindByMonthAndDay(uint month, uint day)
		{
			return GetAllMatchedEntry<LoadingTipsMasterEntry>(e => e.Month == month && e.Day == day);
		}

		public List<LoadingTipsMasterEntry> FindGeneralText()
		{
			// A tip with no date is shown on any day.
			return GetAllMatchedEntry<LoadingTipsMasterEntry>(e => e.Month == 0 && e.Day == 0);
		}

	}
}
