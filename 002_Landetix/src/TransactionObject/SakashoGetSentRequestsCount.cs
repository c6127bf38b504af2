using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary> Gets how many friend requests this player has sent and that are not answered yet. </summary>
	public class SakashoGetSentRequestsCount : SakashoTransactionObject
	{
		private SakashoGetSentRequestsCountCallback callback;
		private int count;

		public SakashoGetSentRequestsCount(SakashoGetSentRequestsCountCallback callback)
		{
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetSentRequests(1, 1, SakashoSuccessCallback, SakashoErrorCallback);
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
