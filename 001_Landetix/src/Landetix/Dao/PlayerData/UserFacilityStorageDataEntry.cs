/*
 * One stored facility, giving its facility ID and level under its own storage ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFacilityStorageDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserFacilityStorageDataEntry() {}

		public UserFacilityStorageDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> A facility taken into storage, under the next ID after those stored already. </summary>
		public UserFacilityStorageDataEntry(int facilityID, int facilityLevel)
		{
			// Looks up the registered storage container; when none is registered yet, the new
			// entry gets ID 1.
			UserFacilityStorageData stored = TeldaRel.Transaction.Dao.GetInstance<UserFacilityStorageData>();
			// The ID is fixed here at construction, from whatever the container holds at that
			// moment.
			ID = stored == null ? 1 : stored.NextID();
			FacilityID = facilityID;
			FacilityLevel = facilityLevel;
		}

		public int FacilityID { get; private set; }

		public int FacilityLevel { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			FacilityLevel = Convert.ToInt32(dict["facility_level"]);
		}
	}
}
