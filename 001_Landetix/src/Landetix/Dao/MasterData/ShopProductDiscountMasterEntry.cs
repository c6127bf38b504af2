/*
 * Maps one shop product discount row onto read-only properties. Only Init sets them, reading each
 * column by key and converting it to the property's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ShopProductDiscountMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ShopProductDiscountMasterEntry() {}

		public ShopProductDiscountMasterEntry(IDictionary dict) : base(dict) {}

		public long ClosedAt { get; private set; }

		public int DisplayOrder { get; private set; }

		public bool IsEnable { get; private set; }

		public long OpenedAt { get; private set; }

		public int ShopDiscountType { get; private set; }

		public int ShopProductType { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			DisplayOrder = Convert.ToInt32(dict["display_order"]);
			// Convert.ToBoolean accepts a bool, a number (non-zero gives true) or the strings True
			// and False in any case. Any other string, such as "1", throws FormatException and
			// stops the row from loading.
			IsEnable = Convert.ToBoolean(dict["is_enable"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			ShopDiscountType = Convert.ToInt32(dict["shop_discount_type"]);
			ShopProductType = Convert.ToInt32(dict["shop_product_type"]);
		}
	}
}
