/*
 * Holds the facility rows and finds one by its row ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityMaster : TeldaRel.Transaction.ImmutableDaoBase<FacilityMasterEntry>
	{
		public FacilityMaster(IList list) : base(list) {}
		public FacilityMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Matches the row's ID, not its FacilityID property; the int and the uint are compared as
		/// long, so a negative argument never matches.
		/// </summary>
		public FacilityMasterEntry Find(int facilityID)
		{
			return GetFirstMatchedEntry<FacilityMasterEntry>(e => e.ID == facilityID);
		}

	}
}
