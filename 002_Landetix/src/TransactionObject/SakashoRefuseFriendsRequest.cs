using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Refuses the friend requests of several players, and hands on the count of the requests
	/// this player has still received.
	/// A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoRefuseFriendsRequest : SakashoTransactionObject
	{
		private int[] playerIDs;
		private SakashoRefuseFriendsRequestCallback callback;
		private SakashoRefuseFriendsRequestSwallowCallback onFailed;
		private int count;

		public SakashoRefuseFriendsRequest(int[] playerIDs, SakashoRefuseFriendsRequestCallback callback, SakashoRefuseFriendsRequestSwallowCallback onFailed)
		{
			this.playerIDs = playerIDs;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.RefuseFriendRequests(playerIDs, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			count = int.Parse(dict["count"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(count);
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
