/*
 * Shared helpers for the security bridges: getting the Android application context and building
 * Java objects by class name.
 */
using UnityEngine;

namespace TeldaRel.Security
{
	public class SecureLibBridgeBase
	{
		/// <summary>
		/// Reads UnityPlayer.currentActivity and returns that activity's application context, not
		/// the activity itself.
		/// </summary>
		protected static AndroidJavaObject GetCurrentContext()
		{
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject context = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext", new object[] { });
            return context;
		}
          /// <summary>
          /// Uses the class's no-argument constructor and returns a new object on every call.
          /// </summary>
          protected static AndroidJavaObject GetJavaObject(string classPath)
		{
            return new AndroidJavaObject(classPath, new object[] { });
        }
	}
}
