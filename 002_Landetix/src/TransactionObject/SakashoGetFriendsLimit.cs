/*
 * Asks the friend service for this player's friend limit and passes the number to the callback.
 * Deserialize stores the number in friendsLimit, and OnSuccess hands that field on.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Gets how many friends this player may have. </summary>
	public class SakashoGetFriendsLimit : SakashoTransactionObject
	{
		private SakashoGetFriendsLimitCallback callback;
		private int friendsLimit;

		public SakashoGetFriendsLimit(SakashoGetFriendsLimitCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetFriendsLimit(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// The value is parsed through its text, so 30 gives 30; a missing value, or text that
			// is not a whole number, throws.
			friendsLimit = int.Parse(dict["friends_limit"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(friendsLimit);
			}
		}
	}
}
