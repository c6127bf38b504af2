/*
 * Reports a failed assertion by logging its message as a Unity error.
 */
#region Namespace
using UnityEngine;
#endregion

namespace Landetix.Library
{
	public static class Assert
	{
		public static void OnFailed(string message)
		{
			Debug.LogError(message);
		}
	}
}
