/*
 * Evolution material stack whose element, count and parsing all come from InventoryDataEntryBase.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserEvolutionMaterialInventoryDataEntry : InventoryDataEntryBase
	{
		public UserEvolutionMaterialInventoryDataEntry() {}

		public UserEvolutionMaterialInventoryDataEntry(IDictionary dict) : base(dict) {}

		public UserEvolutionMaterialInventoryDataEntry(uint elementID, int count) : base(elementID, count) {}
	}
}
