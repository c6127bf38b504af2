using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFacilityDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserFacilityDataEntry() {}

		public UserFacilityDataEntry(IDictionary dict) : base(dict) {}

		public int CurrentState { get; set; }

		public int FacilityID { get; set; }

		public int FacilityLevel { get; set; }

		public int FinishUpgradingTime { get; set; }

		public int LastHarvestTime { get; set; }

		public uint PanelID { get; private set; }

		public long StartUpgradingTime { get; set; }

		public int TerritoryID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CurrentState = Convert.ToInt32(dict["current_state"]);
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			FacilityLevel = Convert.ToInt32(dict["facility_level"]);
			FinishUpgradingTime = Convert.ToInt32(dict["finish_upgrading_time"]);
			LastHarvestTime = Convert.ToInt32(dict["last_harvest_time"]);
			PanelID = Convert.ToUInt32(dict["panel_id"]);
			StartUpgradingTime = Convert.ToInt64(dict["start_upgrading_time"]);
			TerritoryID = Convert.ToInt32(dict["territory_id"]);
		}
	}
}
