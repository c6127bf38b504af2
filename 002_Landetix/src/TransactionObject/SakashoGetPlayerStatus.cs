using System;
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Asks the server about this device's login; after it SakashoLoginSetting.PlayerId gives the
	/// player (-1: none yet, -2: moved to another device), which the callback gets too.
	/// </summary>
	public class SakashoGetPlayerStatus : SakashoTransactionObject
	{
		private Action<int> callback;
		private int playerId;

		public SakashoGetPlayerStatus(Action<int> callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayer.GetPlayerStatus(SakashoSuccessCallback, SakashoErrorCallback);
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
