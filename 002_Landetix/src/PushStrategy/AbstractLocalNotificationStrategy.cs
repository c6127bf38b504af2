using Landetix.Library;

namespace Landetix.PushStrategy
{
	/// <summary>
	/// Builds a local notification from the parts a subclass gives: when it fires, its text, its
	/// badge, its ID and whether the player muted it.
	/// </summary>
	public abstract class AbstractLocalNotificationStrategy : ILocalNotificationStrategy
	{
		public LocalNotification CreateLocalNotification()
		{
			return new LocalNotification
			{
				FireDate = GetFireDate(),
				AlertBody = GetAlertBody(),
				ApplicationIconBadgeNumber = GetApplicationIconBadgeNumber(),
				NotificationId = GetNotificationId(),
				IsMuted = IsMuted()
			};
		}

		/// <summary>
		/// The fire date in seconds since the epoch.
		/// </summary>
		public long GetTimerInUnixTime()
		{
			return DateUtil.DateTimeToUnixTime(GetFireDate());
		}

		public string GetMessage()
		{
			return GetAlertBody();
		}

		public abstract string GetStrategyKey();

		protected abstract System.DateTime GetFireDate();

		protected abstract int GetApplicationIconBadgeNumber();

		protected abstract string GetAlertBody();

		protected abstract bool IsMuted();

		protected abstract int GetNotificationId();
	}
}
