/*
 * Gets the friend count by requesting the first page of friends and keeping only the count from
 * the response.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Gets how many friends this player has. </summary>
	public class SakashoGetFriendsCount : SakashoTransactionObject
	{
		private SakashoGetFriendsCountCallback callback;
		private int count;

		public SakashoGetFriendsCount(SakashoGetFriendsCountCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			// Page 1 and ipp 1 are used only to get a response; the friend entries in it are never
			// read.
			SakashoFriend.GetFriends(1, 1, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			// Only "count" is parsed; the friend list and page numbers are ignored.
			count = int.Parse(dict["count"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(count);
			}
		}
	}
}
