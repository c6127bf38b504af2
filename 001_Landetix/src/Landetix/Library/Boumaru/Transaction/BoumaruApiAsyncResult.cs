using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	/// <summary>
	/// The answer of one API call: its status code, its body and headers, and the error of a
	/// failed call.
	/// </summary>
	public class BoumaruApiAsyncResult : AsyncResult
	{
		public int ResponseCode { get; private set; }

		public string ResultData { get; private set; }

		public Dictionary<string, string> ResponseHeader { get; private set; }

		public TransactionError TransactionError
		{
			get { return this.ErrorObj; }
		}

		public void Finalized(bool isSuccess, int responseCode, string resultData, Dictionary<string, string> responseHeader, TransactionError transactionError)
		{
			this.ResponseCode = responseCode;
			this.ResultData = resultData;
			this.ResponseHeader = responseHeader;
			this.ErrorObj = transactionError;
			this.IsSuccess = isSuccess;
			this.IsDone = true;
		}

		public override string ToString()
		{
			return string.Format("[BoumaruApiAsyncResult: IsSuccess={0}, ResponseCode={1}, ResultData={2}, TransactionError={3}]", IsSuccess, ResponseCode, ResultData, TransactionError);
		}
	}
}
