using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets one page of the notices open now; the callback gets them as JSON objects, with the
	/// page numbers.
	/// </summary>
	public class SakashoGetInformation : SakashoTransactionObject
	{
		/// <summary> The most notices one page holds. </summary>
		public const int MaxIpp = 100;

		private int page;
		private int ipp;
		private SakashoGetInformationCallback callback;
		private IList information;
		private int previousPage;
		private int currentPage;
		private int nextPage;

		public SakashoGetInformation(int page, int ipp, SakashoGetInformationCallback callback)
		{
			this.page = page;
			this.ipp = ipp;
			this.callback = callback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoInformation.GetInformation(page, ipp, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			information = (IList)dict["information"];
			previousPage = int.Parse(dict["previous_page"].ToString());
			currentPage = int.Parse(dict["current_page"].ToString());
			nextPage = int.Parse(dict["next_page"].ToString());
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback(information, previousPage, currentPage, nextPage);
			}
		}
	}
}
