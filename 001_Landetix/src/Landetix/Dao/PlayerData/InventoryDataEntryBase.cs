using System;
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// One kind of item the player holds, and how many: the columns that the gacha ticket, evolution
	/// material, limit break material and trait book inventories share.
	/// </summary>
	public abstract class InventoryDataEntryBase : TeldaRel.Transaction.DaoEntry
	{
		protected InventoryDataEntryBase() {}

		protected InventoryDataEntryBase(IDictionary dict) : base(dict) {}

		protected InventoryDataEntryBase(uint elementID, int count) { ElementID = elementID; Count = count; }

		public int Count { get; set; }

		public uint ElementID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Count = Convert.ToInt32(dict["count"]);
			ElementID = Convert.ToUInt32(dict["element_id"]);
		}
	}
}
