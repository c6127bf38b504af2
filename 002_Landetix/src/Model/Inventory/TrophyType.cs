/*
 * Trophy kinds; only Event, value 1, is defined.
 */
namespace Landetix.Model.Inventory
{
	public enum TrophyType : uint
	{
		Event = 1,
	}
}
