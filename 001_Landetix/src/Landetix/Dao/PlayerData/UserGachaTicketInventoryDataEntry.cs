/*
 * A gacha ticket inventory entry whose state and loading all come from InventoryDataEntryBase,
 * built from a dictionary or from an element ID and count.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserGachaTicketInventoryDataEntry : InventoryDataEntryBase
	{
		public UserGachaTicketInventoryDataEntry() {}

		public UserGachaTicketInventoryDataEntry(IDictionary dict) : base(dict) {}

		public UserGachaTicketInventoryDataEntry(uint elementID, int count) : base(elementID, count) {}
	}
}
