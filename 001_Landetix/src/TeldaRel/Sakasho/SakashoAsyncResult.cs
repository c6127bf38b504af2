using TeldaRel.Transaction;

namespace TeldaRel.Sakasho
{
	/// <summary>
	/// The result of one SDK call: the answer's JSON on success, or the error's detail JSON,
	/// HTTP status and error code on failure.
	/// </summary>
	public class SakashoAsyncResult : AsyncResult
	{
		public string ResultData { get; private set; }

		public int ResponseCode { get; private set; }

		public string ErrorCode { get; private set; }

		public void Finalized(bool isSuccess, string resultData, int responseCode, string errorCode)
		{
			ResultData = resultData;
			ResponseCode = responseCode;
			ErrorCode = errorCode;
			Finalized(isSuccess ? null : new TransactionError(SakashoApiCode.Unknown, errorCode));
		}
	}
}
