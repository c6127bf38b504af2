/*
 * Fetches the given players' data for the listed names and builds one PlayerDao from the
 * response's "players" list. Unlike the neighbouring requests, it keeps the result in its own
 * field rather than in daoList and replaces the error with its own code. It also has an error
 * callback; both callbacks are optional, and a null one is skipped.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Fetches other players' saved data, the named player Daos of each, as a PlayerDao (one
	/// entry a player).
	/// </summary>
	public class SakashoGetPlayerData : SakashoTransactionObject
	{
		private readonly int[] playerIDs;
		private readonly string[] names;
		private readonly SakashoGetPlayerDataCallback onSuccessCallBack;
		private readonly Action onErrorCallBack;
		private PlayerDao playerDao;

		public SakashoGetPlayerData(int[] playerIDs, string[] names, SakashoGetPlayerDataCallback onSuccessCallBack = null, Action onErrorCallBack = null)
		{
			this.playerIDs = playerIDs;
			this.names = names;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayerData.GetPlayerData(playerIDs, names, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void SetSakashoError(SakashoError error)
		{
			// Wraps the service error under FAILED_TO_GET_PLAYER_DATA, so callers see this code
			// whenever this override runs.
			ErrorObj = new TransactionError(SakashoApiCode.FAILED_TO_GET_PLAYER_DATA, error);
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
			{
				onSuccessCallBack(playerDao);
			}
		}

		protected override void OnError()
		{
			if (onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// A missing, null or non-list "players" value gives an empty ArrayList, so the
			// callback gets an empty PlayerDao instead of an exception.
			playerDao = new PlayerDao((dict["players"] as IList) ?? new ArrayList());
		}
	}
}
