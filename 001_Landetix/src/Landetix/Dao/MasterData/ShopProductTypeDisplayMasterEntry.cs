/*
 * Turns one row about how a shop product type is displayed into read-only properties, which only
 * Init sets from the row's columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductTypeDisplayMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ShopProductTypeDisplayMasterEntry() {}

		public ShopProductTypeDisplayMasterEntry(IDictionary dict) : base(dict) {}

		public long ClosedAt { get; private set; }

		public int DisplayOrder { get; private set; }

		public bool IsComposite { get; private set; }

		public bool IsEnable { get; private set; }

		public string Name { get; private set; }

		public long OpenedAt { get; private set; }

		public int ShopProductType { get; private set; }

		public override void Init(IDictionary dict)
		{
			// ID goes through Convert.ToUInt32, so a null id gives 0 and a negative one throws
			// OverflowException.
			ID = Convert.ToUInt32(dict["id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			DisplayOrder = Convert.ToInt32(dict["display_order"]);
			IsComposite = Convert.ToBoolean(dict["is_composite"]);
			IsEnable = Convert.ToBoolean(dict["is_enable"]);
			// Convert.ToString turns a null name column into an empty string rather than null.
			Name = Convert.ToString(dict["name"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			ShopProductType = Convert.ToInt32(dict["shop_product_type"]);
		}
	}
}
