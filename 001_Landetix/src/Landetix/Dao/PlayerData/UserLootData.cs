/*
 * Holds the player's loot records and offers one lookup for the drops of a given enemy unit in a
 * given slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserLootData : TeldaRel.Transaction.MutableDaoBase<UserLootDataEntry>
	{
		public UserLootData(IList list) : base(list) {}
		public UserLootData(IDictionary dict) : base(dict) {}

		public List<UserLootDataEntry> FindByEnemyUnitIDAndSlotID(uint enemyUnitID, byte slotID)
		{
			// Both IDs must match, and every matching entry comes back in the list, not only the
			// first.
			return GetAllMatchedEntry<UserLootDataEntry>(e => e.WarFieldEnemyUnitID == enemyUnitID && e.SlotID == slotID);
		}

	

}
}
