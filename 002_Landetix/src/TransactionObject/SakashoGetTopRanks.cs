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
	/// Gets one page of a ranking's top ranks, as a SakashoRankingRankDao. A refusal is swallowed
	/// and onFailed called, with the error in ErrorObj.
	/// </summary>
	public class SakashoGetTopRanks : SakashoTransactionObject
	{
		private uint rankingID;
		private int type;
		private int page;
		private int ipp;
		private SakashoGetTopRanksCallback callback;
		private SakashoGetTopRanksSwallowCallback onFailed;

		public SakashoGetTopRanks(uint rankingID, int friendRankingFlag, int page, int ipp, SakashoGetTopRanksCallback doWhenSuccess, SakashoGetTopRanksSwallowCallback doWhenSwallow)
		{
			this.rankingID = rankingID;
			// friendRankingFlag is kept as type and sent between rankingID and page, the position
			// the service call takes it in.
			this.type = friendRankingFlag;
			this.page = page;
			this.ipp = ipp;
			this.callback = doWhenSuccess;
			this.onFailed = doWhenSwallow;
		}

		protected override void SendSakashoRequest()
		{
			SakashoRanking.GetTopRanks(rankingID, type, page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// This uses the same key and Dao type as SakashoGetRanksAroundSelf, so both success
			// callbacks receive the same kind of Dao.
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
