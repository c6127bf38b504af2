/*
 * Holds the facility panel rows and finds the one at a given panel of a given territory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityPanelMaster : TeldaRel.Transaction.ImmutableDaoBase<FacilityPanelMasterEntry>
	{
		public FacilityPanelMaster(IList list) : base(list) {}
		public FacilityPanelMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The territory comes first and the panel second: FindByIDs(2, 5) asks for TerritoryID 2
		/// and PanelID 5, so swapped arguments look up a different row.
		/// </summary>
		public FacilityPanelMasterEntry FindByIDs(int territoryID, int panelID)
		{
			return GetFirstMatchedEntry<FacilityPanelMasterEntry>(e => e.TerritoryID == territoryID && e.PanelID == panelID);
		}

	}
}
