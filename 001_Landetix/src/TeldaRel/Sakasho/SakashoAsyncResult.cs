using TeldaRel.Transaction;

namespace TeldaRel.Sakasho
{
    /// <summary>
    /// The result of a Sakasho SDK call: the answer's JSON on success, or the HTTP status and the
    /// error code on failure.
    /// </summary>
    public class SakashoAsyncResult : AsyncResult
    {
        public string ResultData { get; private set; }

        public int ResponseCode { get; private set; }

        public string ErrorCode { get; private set; }

        public void Finalized(bool isSuccess, string resultData, int responseCode, string errorCode)
        {
            this.ResultData = resultData;
            this.ResponseCode = responseCode;
            this.ErrorCode = errorCode;
            this.Finalized(isSuccess ? null : new TransactionError(SakashoApiCode.Unknown, errorCode));
        }
    }
}
