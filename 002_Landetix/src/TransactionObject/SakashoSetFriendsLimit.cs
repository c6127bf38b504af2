/*
 * Sends a new friend limit and passes back the limit and update time that the service returned.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Sets how many friends this player may have. </summary>
	public class SakashoSetFriendsLimit : SakashoTransactionObject
	{
		private int friendsLimit;
		private SakashoSetFriendsLimitCallback callback;
		private long updatedAt;

		public SakashoSetFriendsLimit(int friendsLimit, SakashoSetFriendsLimitCallback callback)
		{
			this.friendsLimit = friendsLimit;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.SetFriendsLimit(friendsLimit, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// Overwrites the requested limit with the one in the response, so the callback gets
			// the server's value; updated_at is parsed as a long.
			friendsLimit = int.Parse(dict["friends_limit"].ToString());
			updatedAt = long.Parse(dict["updated_at"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(friendsLimit, updatedAt);
			}
		}
	}
}
