/*
 * Gets the count by asking for the smallest page of received requests, page 1 with one item per
 * page, and keeping only the response's "count". The request list and page numbers in the response
 * are ignored.
 */
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Gets how many friend requests this player has received and not yet answered. </summary>
	public class SakashoGetReceivedRequestsCount : SakashoTransactionObject
	{
		private SakashoGetReceivedRequestsCountCallback callback;
		private int count;

		public SakashoGetReceivedRequestsCount(SakashoGetReceivedRequestsCountCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetReceivedRequests(1, 1, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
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
