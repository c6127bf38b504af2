using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTraitBookInventoryDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserTraitBookInventoryDataEntry() {}

		public UserTraitBookInventoryDataEntry(IDictionary dict) : base(dict) {}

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
