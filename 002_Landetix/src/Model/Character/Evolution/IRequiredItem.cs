/*
 * An item needed for evolution: inventory type, id, count and name.
 */
using InventoryItemType = Landetix.Model.Inventory.InventoryItemType;

namespace Landetix.Model.Character.Evolution
{
	public interface IRequiredItem
	{
		InventoryItemType InventoryItemType {get;}
		uint ID {get;}
		uint Num {get;}
		string Name {get;}
	}
}
