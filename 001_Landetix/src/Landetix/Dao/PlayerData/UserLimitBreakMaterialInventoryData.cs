/*
 * Holds the player's limit break material inventory; its one extra method removes every entry
 * whose count is zero or below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserLimitBreakMaterialInventoryData : InventoryDataBase<UserLimitBreakMaterialInventoryDataEntry>
	{
		public UserLimitBreakMaterialInventoryData(IList list) : base(list) {}
		public UserLimitBreakMaterialInventoryData(IDictionary dict) : base(dict) {}

		public void RemoveEmptyCountEntry()
		{
			// Entries with negative counts are removed as well as those at zero.
			RemoveMatchedEntries<UserLimitBreakMaterialInventoryDataEntry>(e => e.Count <= 0);
		}

	}
}
