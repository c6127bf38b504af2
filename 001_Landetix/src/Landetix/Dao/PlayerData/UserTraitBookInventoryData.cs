/*
 * Holds the player's trait-book inventory on InventoryDataBase. It adds two ways to remove
 * entries: by an entry's ID, or when an entry's count is used up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTraitBookInventoryData : InventoryDataBase<UserTraitBookInventoryDataEntry>
	{
		public UserTraitBookInventoryData(IList list) : base(list) {}
		public UserTraitBookInventoryData(IDictionary dict) : base(dict) {}

		public void RemoveByInstanceID(uint instanceID)
		{
			RemoveMatchedEntries<UserTraitBookInventoryDataEntry>(e => e.ID == instanceID);
		}

		/// <summary>
		/// The test Count &lt;= 0 also drops stacks that went below zero, not just empty ones.
		/// </summary>
		public void RemoveEmptyCountEntry()
		{
			RemoveMatchedEntries<UserTraitBookInventoryDataEntry>(e => e.Count <= 0);
		}

	}
}
