using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Takes back the friend request this player sent to a player, and hands on the count of
	/// the requests it has sent and that are not answered yet.
	/// A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoDeleteFriendRequest : SakashoTransactionObject
	{
		private int playerID;
		private SakashoDeleteFriendRequestCallback callback;
		private SakashoDeleteFriendRequestSwallowCallback onFailed;
		private int count;

		public SakashoDeleteFriendRequest(int playerID, SakashoDeleteFriendRequestCallback callback, SakashoDeleteFriendRequestSwallowCallback onFailed)
		{
			this.playerID = playerID;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.DeleteFriendRequest(playerID, SakashoSuccessCallback, SakashoErrorCallback);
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
