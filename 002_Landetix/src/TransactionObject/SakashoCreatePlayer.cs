using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Creates a new player and logs this device in as it; the callback gets its id.
	/// </summary>
	public class SakashoCreatePlayer : SakashoTransactionObject
	{
		private SakashoCreatePlayerCallback callback;
		private int playerId;

		public SakashoCreatePlayer(SakashoCreatePlayerCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayer.CreatePlayer(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			playerId = int.Parse(dict["player_id"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(playerId);
			}
		}
	}
}
