/*
 * An item that can be used, with Use returning a bool.
 */
namespace Landetix.Model.Inventory
{
	public interface IUseItem
	{
		bool Use();
	}
}
