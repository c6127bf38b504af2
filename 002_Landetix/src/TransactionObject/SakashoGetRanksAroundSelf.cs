/*
 * Wraps the response's "ranks" list in a SakashoRankingRankDao, which the success callback
 * receives as daoList[0]. OnSwallow calls the second callback with no arguments.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the ranks of a ranking around this player, as a SakashoRankingRankDao. A refusal is
	/// swallowed and onFailed called, with the error in ErrorObj.
	/// </summary>
	public class SakashoGetRanksAroundSelf : SakashoTransactionObject
	{
		private uint rankingID;
		private int type;
		private int from;
		private int to;
		private SakashoGetRanksAroundSelfCallback callback;
		private SakashoGetRanksAroundSelfSwallowCallback onFailed;

		/// <summary>
		/// The parameters are stored under other names: friendRankingFlag goes to type,
		/// targetUserBefore to from, and targetUserAfter to to. They are then sent in the order
		/// rankingID, type, from, to.
		/// </summary>
		public SakashoGetRanksAroundSelf(uint rankingID, int friendRankingFlag, int targetUserBefore, int targetUserAfter, SakashoGetRanksAroundSelfCallback doWhenSuccess, SakashoGetRanksAroundSelfSwallowCallback doWhenSwallow)
		{
			this.rankingID = rankingID;
			this.from = targetUserBefore;
			this.to = targetUserAfter;
			this.type = friendRankingFlag;
			this.callback = doWhenSuccess;
			this.onFailed = doWhenSwallow;
		}

		protected override void SendSakashoRequest()
		{
			SakashoRanking.GetRanksAroundSelf(rankingID, type, from, to, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new SakashoRankingRankDao((IList)dict["ranks"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((SakashoRankingRankDao)daoList[0]);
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
