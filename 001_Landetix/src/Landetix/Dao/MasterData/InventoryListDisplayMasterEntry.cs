/*
 * Holds one inventory list row: a display order, an element ID, two flags stored as ints, a master
 * name and a product type. Init reads the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class InventoryListDisplayMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public InventoryListDisplayMasterEntry() {}

		public InventoryListDisplayMasterEntry(IDictionary dict) : base(dict) {}

		public int DisplayOrder { get; private set; }

		public uint ElementID { get; private set; }

		/// <summary>
		/// IsCanBuy and IsDisplay are ints rather than bools, so callers compare them with numbers.
		/// A bool in the data converts to 1 or 0, but the text true or false throws
		/// FormatException.
		/// </summary>
		public int IsCanBuy { get; private set; }

		public int IsDisplay { get; private set; }

		public string MasterName { get; private set; }

		public int ProductType { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// display_order is signed, so negative orders are accepted.
			DisplayOrder = Convert.ToInt32(dict["display_order"]);
			ElementID = Convert.ToUInt32(dict["element_id"]);
			IsCanBuy = Convert.ToInt32(dict["is_can_buy"]);
			IsDisplay = Convert.ToInt32(dict["is_display"]);
			MasterName = Convert.ToString(dict["master_name"]);
			ProductType = Convert.ToInt32(dict["product_type"]);
		}
	}
}
