/*
 * Holds how many products of one group the user has bought, read from bought_quantity and
 * group_key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MutableDao
{
	public class UserGroupedLotProductBoughtCountEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserGroupedLotProductBoughtCountEntry() {}

		public UserGroupedLotProductBoughtCountEntry(IDictionary dict) : base(dict) {}

		public int BoughtQuantity { get; set; }

		public int GroupKey { get; private set; }

		/// <summary>
		/// Init never sets CurrencyType, so it keeps its default until a caller assigns it.
		/// </summary>
		public Landetix.Dao.MasterData.CurrencyType CurrencyType { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BoughtQuantity = Convert.ToInt32(dict["bought_quantity"]);
			GroupKey = Convert.ToInt32(dict["group_key"]);
		}
	}
}
