/*
 * Wraps the response's "rankings" list in a SakashoRankingDao, which OnSuccess takes back as
 * daoList[0]. OnSwallow calls the second callback with no arguments, so that callback receives no
 * error details.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the rankings the server holds, as a SakashoRankingDao. A refusal is swallowed and
	/// onFailed called.
	/// </summary>
	public class SakashoGetRankings : SakashoTransactionObject
	{
		private SakashoGetRankingsCallback callback;
		private SakashoGetRankingsSwallowCallback onFailed;

		public SakashoGetRankings(SakashoGetRankingsCallback doWhenSuccess, SakashoGetRankingsSwallowCallback doWhenSwallow)
		{
			this.callback = doWhenSuccess;
			this.onFailed = doWhenSwallow;
		}

		protected override void SendSakashoRequest()
		{
			SakashoRanking.GetRankings(SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// A value that is not a list makes this cast throw.
			daoList.Add(new SakashoRankingDao((IList)dict["rankings"]));
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((SakashoRankingDao)daoList[0]);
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
