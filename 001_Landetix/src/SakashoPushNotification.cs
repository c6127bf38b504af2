/*
 * Turns this player's push notifications on or off through two native entry points. Neither takes
 * parameters, so each call hands Call an empty string in place of a JSON body, and only the entry
 * point and callbacks differ.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" entry points that turn this player's push notifications on
/// or off.
/// </summary>
public class SakashoPushNotification : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoPushNotificationAcceptPushNotifications")]
	private static extern int SakashoPushNotificationAcceptPushNotifications(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPushNotificationBlockPushNotifications")]
	private static extern int SakashoPushNotificationBlockPushNotifications(int callbackId, string json);

	public static SakashoAPICallContext AcceptPushNotifications(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPushNotificationAcceptPushNotifications, string.Empty, onSuccess, onError));
	}

	public static SakashoAPICallContext BlockPushNotifications(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Nothing here records which of the two was last sent, so a caller that needs the current
		// setting has to track it itself.
		return new SakashoAPICallContext(Call(SakashoPushNotificationBlockPushNotifications, string.Empty, onSuccess, onError));
	}
}
