using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the data players saved under names; the callback gets the answer's players, each with
	/// its "player_data". A refusal calls onFailed.
	/// </summary>
	public class SakashoGetAnyPlayerData : SakashoTransactionObject
	{
		private int[] playerIds;
		private string[] names;
		private SakashoGetAnyPlayerDataCallback callback;
		private SakashoGetAnyPlayerDataSwallowCallback onFailed;
		private IList players;

		public SakashoGetAnyPlayerData(int[] playerIds, string[] names, SakashoGetAnyPlayerDataCallback callback, SakashoGetAnyPlayerDataSwallowCallback onFailed = null)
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
			players = Players(ParseSakashoResponseCommon(json));
		}

		/// <summary> The answer's players. </summary>
		internal static IList Players(IDictionary answer)
		{
			return (IList)answer["players"];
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
