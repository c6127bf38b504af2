using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Ends the friendship with a player, and hands on this player's count of friends.
	/// A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoDeleteFriend : SakashoTransactionObject
	{
		private int playerID;
		private SakashoDeleteFriendCallback callback;
		private SakashoDeleteFriendSwallowCallback onFailed;
		private int count;

		public SakashoDeleteFriend(int playerID, SakashoDeleteFriendCallback callback, SakashoDeleteFriendSwallowCallback onFailed)
		{
			this.playerID = playerID;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.DeleteFriend(playerID, SakashoSuccessCallback, SakashoErrorCallback);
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
