/*
 * Builds a LocalNotification and reports its timer in Unix time, its message and its strategy key.
 */
namespace Landetix.Library
{
	public interface ILocalNotificationStrategy
	{
		LocalNotification CreateLocalNotification ();
		long GetTimerInUnixTime ();
		string GetMessage ();
		string GetStrategyKey ();
	}
}
