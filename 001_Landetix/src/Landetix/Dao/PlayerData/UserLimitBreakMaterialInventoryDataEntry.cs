/*
 * A limit break material inventory entry whose state and loading come from InventoryDataEntryBase,
 * built from a dictionary or from an element ID and count.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserLimitBreakMaterialInventoryDataEntry : InventoryDataEntryBase
	{
		public UserLimitBreakMaterialInventoryDataEntry() {}

		public UserLimitBreakMaterialInventoryDataEntry(IDictionary dict) : base(dict) {}

		public UserLimitBreakMaterialInventoryDataEntry(uint elementID, int count) : base(elementID, count) {}
	}
}
