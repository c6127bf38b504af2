/*
 * Describes the player's city: the carpenter count, the owned territory IDs, and a gem figure tied
 * to completing construction, all read from saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserCityDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserCityDataEntry() {}

		public UserCityDataEntry(IDictionary dict) : base(dict) {}

		public int CarpenterCount { get; set; }

		/// <summary>
		/// This stays null until Init runs, because no constructor here sets it.
		/// </summary>
		public List<int> TerritoryIDs { get; private set; }

		public uint UnpurchasedGemForCompleteConstruction { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CarpenterCount = Convert.ToInt32(dict["carpenter_count"]);
			// The list is rebuilt on every Init; a missing or non-list territory_ids gives an
			// empty list.
			TerritoryIDs = new List<int>();
			foreach (object territoryID in (dict["territory_ids"] as IList) ?? new object[0])
			{
				TerritoryIDs.Add(Convert.ToInt32(territoryID));
			}
			UnpurchasedGemForCompleteConstruction = Convert.ToUInt32(dict["unpurchased_gem_for_complete_construction"]);
		}
	}
}
