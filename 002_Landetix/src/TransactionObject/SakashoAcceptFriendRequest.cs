using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Accepts a player's friend request, and hands on this player's count of friends and of the
	/// requests it has still received.
	/// A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoAcceptFriendRequest : SakashoTransactionObject
	{
		private int playerID;
		private SakashoAcceptFriendRequestCallback callback;
		private SakashoAcceptFriendRequestSwallowCallback onFailed;
		private int friendCount;
		private int friendRequestCount;

		public SakashoAcceptFriendRequest(int playerID, SakashoAcceptFriendRequestCallback callback, SakashoAcceptFriendRequestSwallowCallback onFailed)
		{
			this.playerID = playerID;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.AcceptFriendRequest(playerID, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			friendCount = int.Parse(dict["friends_count"].ToString());
			friendRequestCount = int.Parse(dict["friend_requests_count"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(friendCount, friendRequestCount);
			}
		}

		protected override void OnSwallow()
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}
	}
}
