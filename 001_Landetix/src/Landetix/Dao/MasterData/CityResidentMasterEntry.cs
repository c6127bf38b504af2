/*
 * Maps one resident row: a resident count, a facility count and a total facility level. All three
 * come from Convert.ToInt32, so a null becomes 0 and a value beyond the Int32 range throws
 * OverflowException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityResidentMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CityResidentMasterEntry() {}

		public CityResidentMasterEntry(IDictionary dict) : base(dict) {}

		public int FacilityLevelTotal { get; private set; }

		public int FacilityTotal { get; private set; }

		public int ResidentNum { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FacilityLevelTotal = Convert.ToInt32(dict["facility_level_total"]);
			FacilityTotal = Convert.ToInt32(dict["facility_total"]);
			ResidentNum = Convert.ToInt32(dict["resident_num"]);
		}
	}
}
