/*
 * One stack of a consumption item: which element it is and how many are held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserConsumptionItemInventoryDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserConsumptionItemInventoryDataEntry() {}

		public UserConsumptionItemInventoryDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Builds a stack in memory without setting ID, so the ID stays at its default.
		/// </summary>
		public UserConsumptionItemInventoryDataEntry(uint elementID, uint count) { ElementID = elementID; Count = count; }

		public uint Count { get; set; }

		public uint ElementID { get; private set; }

		/// <summary>
		/// Counts must be non-negative to fit a uint; a negative count throws OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Count = Convert.ToUInt32(dict["count"]);
			ElementID = Convert.ToUInt32(dict["element_id"]);
		}
	}
}
