using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Sends a friend request to a player, and hands on the count of the requests this player
	/// has sent and that are not answered yet.
	/// A refusal is swallowed and onFailed called with the error's id.
	/// </summary>
	public class SakashoSendFriendRequest : SakashoTransactionObject
	{
		private int playerID;
		private SakashoSendFriendRequestCallback callback;
		private SakashoSendFriendRequestSwallowCallback onFailed;
		private int count;

		public SakashoSendFriendRequest(int playerID, SakashoSendFriendRequestCallback callback, SakashoSendFriendRequestSwallowCallback onFailed)
		{
			this.playerID = playerID;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.SendFriendRequest(playerID, SakashoSuccessCallback, SakashoErrorCallback);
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
				onFailed(ErrorObj.ErrorId);
			}
		}
	}
}
