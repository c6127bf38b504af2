/*
 * A transaction that requests one page of the player's friends with page and ipp. Deserialize
 * turns the friend list into a FriendDao and stores the count and page numbers in fields.
 * OnSuccess passes all of them to the callback. The fields are set only in Deserialize, so they
 * hold their zero defaults until a response has been parsed.
 */
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one page of the player's friends as a FriendDao, with their count and the page numbers.
	/// </summary>
	public class SakashoGetFriends : SakashoTransactionObject
	{
		private int page;
		private int ipp;
		private SakashoGetFriendsCallback callback;
		private int count;
		private int previousPage;
		private int currentPage;
		private int nextPage;

		public SakashoGetFriends(int page, int ipp, SakashoGetFriendsCallback callback)
		{
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetFriends(page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			daoList.Add(new FriendDao((IList)dict["friends"]));
			// Each number is parsed from its ToString form; a value that is not an integer string
			// makes int.Parse throw.
			count = int.Parse(dict["count"].ToString());
			previousPage = int.Parse(dict["previous_page"].ToString());
			currentPage = int.Parse(dict["current_page"].ToString());
			nextPage = int.Parse(dict["next_page"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				// The callback receives count, previous, current and next page, then the DAO, in
				// that order.
				callback(count, previousPage, currentPage, nextPage, (FriendDao)daoList[0]);
			}
		}
	}
}
