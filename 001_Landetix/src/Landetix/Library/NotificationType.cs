/*
 * BuildingComplete and ResourceMax carry different numbers here (4 and 5) than in NotificationId
 * (2 and 3).
 */
namespace Landetix.Library
{
	public enum NotificationType
	{
		GMNotification = 1,
		StaminaRecover = 2,
		PowerRecover = 3,
		BuildingComplete = 4,
		ResourceMax = 5,
	}
}
