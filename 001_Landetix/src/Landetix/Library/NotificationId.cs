/*
 * Four IDs numbered 1 to 4; zero names none of them.
 */
namespace Landetix.Library
{
	public enum NotificationId
	{
		BattlePowerMax = 1,
		BuildingComplete = 2,
		ResourceMax = 3,
		StaminaMax = 4,
	}
}
