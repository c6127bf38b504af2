using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;

namespace Landetix.GameComponent
{
	/// <summary>
	/// Stand-in for the platform games service (Game Center / Google Play games sign-in and
	/// achievements), a sign-in service that is not rebuilt: the player is never signed in, and
	/// sign-in and achievement calls finish at once with an error.
	/// </summary>
	public static class PlatformGamesManager
	{
		public static bool IsSignIn
		{
			get { return false; }
		}

		public static AsyncResult SignIn()
		{
			return Unavailable();
		}

		public static void Show()
		{
			Debug.Log("PlatformGamesManager: the platform games service is not available.");
		}

		public static AsyncResult Achieve(string[] keys)
		{
			return Unavailable();
		}

		private static AsyncResult Unavailable()
		{
			AsyncResult result = new AsyncResult();
			result.Finalized(new TransactionError(TransactionError.ErrorType.NotSupportedDevice, "The platform games service is not available."));
			return result;
		}
	}
}
