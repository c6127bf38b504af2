using System;

namespace Landetix.Library
{
	/// <summary>
	/// A notification to show on the device at FireDate; a muted one is not scheduled.
	/// </summary>
	public class LocalNotification
	{
		public DateTime FireDate { get; set; }

		public string AlertAction { get; set; }

		public string AlertBody { get; set; }

		public int ApplicationIconBadgeNumber { get; set; }

		public int NotificationId { get; set; }

		public bool IsMuted { get; set; }

		public override string ToString()
		{
			return string.Format("[LocalNotification: FireDate={0}, AlertAction={1}, AlertBody={2}, ApplicationIconBadgeNumber={3}, NotificationId={4}, IsMuted={5}]",
				FireDate, AlertAction, AlertBody, ApplicationIconBadgeNumber, NotificationId, IsMuted);
		}
	}
}
