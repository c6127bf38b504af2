/*
 * Holds the player's gacha ticket inventory and adds two ways to drop entries: by instance ID, or
 * every entry whose count has run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserGachaTicketInventoryData : InventoryDataBase<UserGachaTicketInventoryDataEntry>
	{
		public UserGachaTicketInventoryData(IList list) : base(list) {}
		public UserGachaTicketInventoryData(IDictionary dict) : base(dict) {}

		public void RemoveByInstanceID(uint instanceID)
		{
			RemoveMatchedEntries<UserGachaTicketInventoryDataEntry>(e => e.ID == instanceID);
		}

		public void RemoveEmptyCountEntry()
		{
			// The test is <= 0, so an entry driven below zero is removed as well, not only one at
			// exactly zero.
			RemoveMatchedEntries<UserGachaTicketInventoryDataEntry>(e => e.Count <= 0);
		}

	}
}
