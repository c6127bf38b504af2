using System;
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Moves the player who was given the passphrase (on another device) to this device, and hands
	/// on its id.
	/// </summary>
	public class SakashoCreatePlayerByPassPhrase : SakashoTransactionObject
	{
		private string passphrase;
		private Action<int> callback;
		private int playerID;

		public SakashoCreatePlayerByPassPhrase(string passphrase, Action<int> callback)
		{
			this.passphrase = passphrase;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayer.CreatePlayerByPassphrase(passphrase, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			playerID = int.Parse(dict["player_id"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(playerID);
			}
		}
	}
}
