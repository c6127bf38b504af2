/*
 * One facility panel row: a panel within a territory and the rank it requires, read by Init from
 * three int keys besides the ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityPanelMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FacilityPanelMasterEntry() {}

		public FacilityPanelMasterEntry(IDictionary dict) : base(dict) {}

		public int RequiredRank { get; private set; }

		public int TerritoryID { get; private set; }

		public int PanelID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// PanelID and TerritoryID together form the key that FacilityPanelMaster.FindByIDs
			// searches on.
			PanelID = Convert.ToInt32(dict["panel_id"]);
			TerritoryID = Convert.ToInt32(dict["territory_id"]);
			RequiredRank = Convert.ToInt32(dict["required_rank"]);
		}
	}
}
