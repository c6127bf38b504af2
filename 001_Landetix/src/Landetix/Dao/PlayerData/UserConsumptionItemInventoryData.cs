/*
 * Inventory of consumption items built on InventoryDataBase, which receives the saved list or
 * dictionary; this type adds only the entry type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserConsumptionItemInventoryData : InventoryDataBase<UserConsumptionItemInventoryDataEntry>
	{
		public UserConsumptionItemInventoryData(IList list) : base(list) {}
		public UserConsumptionItemInventoryData(IDictionary dict) : base(dict) {}

	}
}
