using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFacilityDataEntry : TeldaRel.Transaction.DaoEntry, IUserFacilityLevel
	{
		public UserFacilityDataEntry() {}

		public UserFacilityDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// A new panel of a territory; its ID is made of the territory's and the panel's, one territory holding
		/// under 1000 panels, from 1000 up, clear of the IDs under 1000 that the first rows (the castle's 1) hold.
		/// </summary>
		public UserFacilityDataEntry(int territoryID, int panelID, int facilityID, int facilityLevel)
		{
			ID = (uint)((territoryID + 1) * 1000 + panelID);
			TerritoryID = territoryID;
			PanelID = panelID;
			FacilityID = facilityID;
			FacilityLevel = facilityLevel;
		}

		public FacilityState CurrentState { get; set; }

		public int FacilityID { get; set; }

		public int FacilityLevel { get; set; }

		public long FinishUpgradingTime { get; set; }

		public long LastHarvestTime { get; set; }

		public int PanelID { get; private set; }

		public long StartUpgradingTime { get; set; }

		public int TerritoryID { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CurrentState = (FacilityState)Convert.ToInt32(dict["current_state"]);
			FacilityID = Convert.ToInt32(dict["facility_id"]);
			FacilityLevel = Convert.ToInt32(dict["facility_level"]);
			FinishUpgradingTime = Convert.ToInt64(dict["finish_upgrading_time"]);
			LastHarvestTime = Convert.ToInt64(dict["last_harvest_time"]);
			PanelID = Convert.ToInt32(dict["panel_id"]);
			StartUpgradingTime = Convert.ToInt64(dict["start_upgrading_time"]);
			TerritoryID = Convert.ToInt32(dict["territory_id"]);
		}
	}
}
