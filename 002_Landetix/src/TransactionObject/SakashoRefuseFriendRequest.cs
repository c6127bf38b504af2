using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Refuses a player's friend request, and hands on the count of the requests this player has
	/// still received.
	/// A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoRefuseFriendRequest : SakashoTransactionObject
	{
		private int playerID;
		private SakashoRefuseFriendRequestCallback callback;
		private SakashoRefuseFriendRequestSwallowCallback onFailed;
		private int count;

		public SakashoRefuseFriendRequest(int playerID, SakashoRefuseFriendRequestCallback callback, SakashoRefuseFriendRequestSwallowCallback onFailed)
		{
			this.playerID = playerID;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.RefuseFriendRequests(new int[] { playerID }, SakashoSuccessCallback, SakashoErrorCallback);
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
