/*
 * A transaction that requests player data for the given player IDs and names through
 * SakashoPlayerData. It wraps the returned players in an IDSearchedPlayerDao for the callback.
 * Unlike the other transactions here, it overrides OnSwallow to call onFailed. Nothing is stored
 * in the heap.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the data the players saved under names, as an IDSearchedPlayerDao. A refusal is
	/// swallowed and onFailed called.
	/// </summary>
	public class SakashoGetFriendDataByID : SakashoTransactionObject
	{
		private int[] playerIds;
		private string[] names;
		private SakashoGetFriendDataByIDCallback callback;
		private SakashoGetFriendDataByIDSwallowCallback onFailed;

		/// <summary>
		/// onFailed is optional; when it is null, a swallowed failure calls nothing.
		/// </summary>
		public SakashoGetFriendDataByID(int[] playerIds, string[] names, SakashoGetFriendDataByIDCallback callback, SakashoGetFriendDataByIDSwallowCallback onFailed = null)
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
			// The players are read from the response through SakashoGetAnyPlayerData.Players.
			daoList.Add(new IDSearchedPlayerDao(SakashoGetAnyPlayerData.Players(ParseSakashoResponseCommon(json))));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((IDSearchedPlayerDao)daoList[0]);
			}
		}

		protected override void OnSwallow()
		{
			// Only a swallowed failure reaches onFailed; the success callback is not called in
			// that case.
			if (onFailed != null)
			{
				onFailed();
			}
		}
	}
}
