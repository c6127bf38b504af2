/*
 * An inventory item that also exposes its trophy master data.
 */
namespace Landetix.Model.Inventory
{
	public interface IInventoryItemTrophy : IInventoryItem
	{
		ITrophyItemData TrophyItemData { get; }
	}
}
