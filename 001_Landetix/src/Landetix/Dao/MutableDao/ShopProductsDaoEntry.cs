/*
 * Holds one shop product as read by Init. It keeps the name, description, price and currency code,
 * product type, group key, a limit and a rest count, and the times it opens and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class ShopProductsDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public ShopProductsDaoEntry() {}

		public ShopProductsDaoEntry(IDictionary dict) : base(dict) {}

		public long ClosedAt { get; private set; }

		public string CurrencyCode { get; private set; }

		public string Description { get; private set; }

		public uint GroupKey { get; private set; }

		public uint LimitCount { get; private set; }

		public string Name { get; private set; }

		public long OpenedAt { get; private set; }

		public uint Price { get; private set; }

		public uint ProductType { get; private set; }

		public uint Rest { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Opened and closed times are read as long. Counts and prices go through
			// Convert.ToUInt32, which throws on a negative value.
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			CurrencyCode = Convert.ToString(dict["currency_code"]);
			Description = Convert.ToString(dict["description"]);
			GroupKey = Convert.ToUInt32(dict["group_key"]);
			LimitCount = Convert.ToUInt32(dict["limit_count"]);
			Name = Convert.ToString(dict["name"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			Price = Convert.ToUInt32(dict["price"]);
			ProductType = Convert.ToUInt32(dict["product_type"]);
			// Rest is read as sent and is not checked against LimitCount here.
			Rest = Convert.ToUInt32(dict["rest"]);
		}
	}
}
