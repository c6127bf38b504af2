using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Fetches other players' saved data under the given names, and keeps the whole answer as
	/// parsed JSON (DeserializedDict: "players", each with its "player_id" and "player_data") for
	/// callers that read it themselves.
	/// </summary>
	public class SakashoGetPlayerDataEx : SakashoTransactionObject
	{
		private readonly int[] playerIDs;
		private readonly string[] names;

		public SakashoGetPlayerDataEx(int[] playerIDs, string[] names)
		{
			this.playerIDs = playerIDs;
			this.names = names;
		}

		public IDictionary DeserializedDict { get; private set; }

		protected override void SendSakashoRequest()
		{
			SakashoPlayerData.GetPlayerData(playerIDs, names, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.FAILED_TO_GET_PLAYER_DATA, error);
		}

		protected override void Deserialize(string json)
		{
			ParseSakashoResponseCommon(json);
			DeserializedDict = MiniJSON.Json.Deserialize(json) as IDictionary;
		}
	}
}
