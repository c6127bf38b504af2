/*
 * A trait-book inventory entry; every constructor passes its arguments unchanged to
 * InventoryDataEntryBase.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserTraitBookInventoryDataEntry : InventoryDataEntryBase
	{
		public UserTraitBookInventoryDataEntry() {}

		public UserTraitBookInventoryDataEntry(IDictionary dict) : base(dict) {}

		public UserTraitBookInventoryDataEntry(uint elementID, int count) : base(elementID, count) {}
	}
}
