/*
 * Reads one shop product type row into read-only properties. The related master data name and
 * element id are kept as plain values, and this type does not resolve them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductTypeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ShopProductTypeMasterEntry() {}

		public ShopProductTypeMasterEntry(IDictionary dict) : base(dict) {}

		public uint RelatedItemElementID { get; private set; }

		public string RelatedItemMasterDataName { get; private set; }

		public int ShopProductType { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// A null related_item_element_id converts to 0, which the property cannot tell apart
			// from a real id of 0.
			RelatedItemElementID = Convert.ToUInt32(dict["related_item_element_id"]);
			RelatedItemMasterDataName = Convert.ToString(dict["related_item_master_data_name"]);
			ShopProductType = Convert.ToInt32(dict["shop_product_type"]);
		}
	}
}
