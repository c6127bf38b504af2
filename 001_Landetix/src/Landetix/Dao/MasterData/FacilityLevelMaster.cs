/*
 * Holds the per-level facility rows and fetches the one for a given facility at a given level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityLevelMaster : TeldaRel.Transaction.ImmutableDaoBase<FacilityLevelMasterEntry>
	{
		public FacilityLevelMaster(IList list) : base(list) {}
		public FacilityLevelMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Both values must match; for facility 3 at level 2 it asks for the first row with
		/// FacilityID 3 and Level 2.
		/// </summary>
		public FacilityLevelMasterEntry FindByIdAndLevel(int facilityID, int level)
		{
			return GetFirstMatchedEntry<FacilityLevelMasterEntry>(e => e.FacilityID == facilityID && e.Level == level);
		}

	}
}
