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

		public uint FacilityID { get; private set; }

		public int FacilityLevel { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FacilityID = Convert.ToUInt32(dict["facility_id"]);
			FacilityLevel = Convert.ToInt32(dict["facility_level"]);
		}
	}
}
