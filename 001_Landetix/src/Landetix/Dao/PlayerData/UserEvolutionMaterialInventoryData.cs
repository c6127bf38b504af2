/*
 * Inventory of evolution materials built on InventoryDataBase, with a way to drop emptied stacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEvolutionMaterialInventoryData : InventoryDataBase<UserEvolutionMaterialInventoryDataEntry>
	{
		public UserEvolutionMaterialInventoryData(IList list) : base(list) {}
		public UserEvolutionMaterialInventoryData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Removes every entry whose Count is 0 or below, so stacks that are used up leave the
		/// inventory.
		/// </summary>
		public void RemoveEmptyCountEntry()
		{
			RemoveMatchedEntries<UserEvolutionMaterialInventoryDataEntry>(e => e.Count <= 0);
		}

	}
}
