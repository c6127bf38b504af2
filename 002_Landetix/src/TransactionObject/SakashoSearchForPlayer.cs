/*
 * Passes criteria, names, order, page and ipp to the player search unchanged. Deserialize wraps
 * "players" in a SearchedPlayerDao, adds it to daoList and parses the previous, current and next
 * page numbers. OnSuccess passes the Dao, as daoList[0], first and the three page numbers after
 * it.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Searches other players by a value of their data, and gets one page of them as a
	/// SearchedPlayerDao, with the page numbers.
	/// </summary>
	public class SakashoSearchForPlayer : SakashoTransactionObject
	{
		private SakashoPlayerCriteria criteria;
		private string[] names;
		private SakashoPlayerData.SearchOrder order;
		private int page;
		private int ipp;
		private SakashoSearchForPlayerCallback callback;
		private int previousPage;
		private int currentPage;
		private int nextPage;

		public SakashoSearchForPlayer(SakashoPlayerCriteria criteria, string[] names, SakashoPlayerData.SearchOrder order, int page, int ipp, SakashoSearchForPlayerCallback callback)
		{
			this.criteria = criteria;
			this.names = names;
			this.order = order;
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayerData.SearchForPlayer(criteria, names, order, page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new SearchedPlayerDao((IList)dict["players"]));
			// The page numbers are parsed after the Dao is added, so a bad page value throws with
			// the Dao already in daoList.
			previousPage = int.Parse(dict["previous_page"].ToString());
			currentPage = int.Parse(dict["current_page"].ToString());
			nextPage = int.Parse(dict["next_page"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((SearchedPlayerDao)daoList[0], previousPage, currentPage, nextPage);
			}
		}
	}
}
