/*
 * Holds the footer balloon rows and picks out those not yet ended at a given time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FooterWarFieldBalloonMaster : TeldaRel.Transaction.ImmutableDaoBase<FooterWarFieldBalloonMasterEntry>
	{
		public FooterWarFieldBalloonMaster(IList list) : base(list) {}
		public FooterWarFieldBalloonMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Keeps rows whose EndTime is strictly greater than timestamp: with EndTime 1000, a
		/// timestamp of 999 keeps the row and 1000 drops it. StartTime is not checked, so rows that
		/// have not started yet are kept too.
		/// </summary>
		public List<FooterWarFieldBalloonMasterEntry> FindUnendedByTimestamp(long timestamp)
		{
			return GetAllMatchedEntry<FooterWarFieldBalloonMasterEntry>(e => timestamp < e.EndTime);
		}

	}
}
