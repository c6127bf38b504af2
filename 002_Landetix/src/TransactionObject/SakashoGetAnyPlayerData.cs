using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the data players saved under names; the callback gets one JSON object a player, its
	/// "id" and "updated_at" with the saved data under each name. A refusal calls onFailed.
	/// </summary>
	public class SakashoGetAnyPlayerData : SakashoTransactionObject
	{
		private int[] playerIds;
		private string[] names;
		private SakashoGetAnyPlayerDataCallback callback;
		private SakashoGetAnyPlayerDataSwallowCallback onFailed;
		private IList players;

		public SakashoGetAnyPlayerData(int[] playerIds, string[] names, SakashoGetAnyPlayerDataCallback callback, SakashoGetAnyPlayerDataSwallowCallback onFailed)
		{
			this.playerIds = playerIds;
			this.names = names;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayerData.GetPlayerData(playerIds, names, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			players = SakashoGetPlayerData.Players(ParseSakashoResponseCommon(json));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(players);
			}
		}

		protected override void OnSwallow()
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}

		protected override void OnError()
		{
			OnSwallow();
		}
	}
}
