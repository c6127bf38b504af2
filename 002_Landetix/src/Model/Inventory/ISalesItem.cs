/*
 * Sellable item with a unit price, a maximum sale count, and Sell by count.
 */
namespace Landetix.Model.Inventory
{
	public interface ISalesItem
	{
		uint SalesPrice { get; }
		uint SalesCountMax { get; }

		uint Sell(uint count);
	}
}
