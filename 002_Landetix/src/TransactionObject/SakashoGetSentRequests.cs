using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one page of the friend requests this player has sent and that are not answered yet, as
	/// a FriendRequestDao, with their count and the page numbers. A refusal is swallowed and
	/// onFailed called.
	/// </summary>
	public class SakashoGetSentRequests : SakashoTransactionObject
	{
		private int page;
		private int ipp;
		private SakashoGetSentRequestsCallback callback;
		private SakashoGetSentRequestsSwallowCallback onFailed;
		private int count;
		private int previousPage;
		private int currentPage;
		private int nextPage;

		public SakashoGetSentRequests(int page, int ipp, SakashoGetSentRequestsCallback callback, SakashoGetSentRequestsSwallowCallback onFailed)
		{
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetSentRequests(page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new FriendRequestDao((IList)dict["friend_requests"]));
			count = int.Parse(dict["count"].ToString());
			previousPage = int.Parse(dict["previous_page"].ToString());
			currentPage = int.Parse(dict["current_page"].ToString());
			nextPage = int.Parse(dict["next_page"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(count, previousPage, currentPage, nextPage, (FriendRequestDao)daoList[0]);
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
