/*
 * Sends a Facebook access token to SakashoFacebook.CreatePlayerFromFacebookToken and, once the
 * request succeeds, calls an optional callback with no arguments; no field of the response is
 * read.
 */
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Logs this device in as the player linked with a Facebook login. </summary>
	public class SakashoCreatePlayerFromFacebookToken : SakashoTransactionObject
	{
		private string accessToken;
		private SakashoCreatePlayerFromFacebookTokenCallback callback;

		public SakashoCreatePlayerFromFacebookToken(string accessToken, SakashoCreatePlayerFromFacebookTokenCallback callback)
		{
			this.accessToken = accessToken;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFacebook.CreatePlayerFromFacebookToken(accessToken, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void OnSuccess()
		{
			// A null callback is allowed, and success then passes silently.
			if (callback != null)
			{
				callback();
			}
		}
	}
}
