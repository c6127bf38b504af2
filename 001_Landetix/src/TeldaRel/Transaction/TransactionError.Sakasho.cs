namespace TeldaRel.Transaction
{
    /// <summary>
    /// The part of TransactionError that reads the Sakasho SDK's errors.
    /// </summary>
    public partial class TransactionError
    {
        /// <summary>
        /// An error that the SDK reported for apiCode.
        /// </summary>
        public TransactionError(SakashoApiCode apiCode, SakashoError error)
            : this(apiCode, error != null ? error.ErrorCode : null)
        {
            this.ResponseCode = error != null ? error.ResponseCode : 0;
        }

        /// <summary> The server's error code as the SDK's error id; 0 when there is none. </summary>
        public SakashoErrorId ErrorId
        {
            get
            {
                int id;
                return int.TryParse(this.ErrorCode, out id) ? (SakashoErrorId)id : default(SakashoErrorId);
            }
        }
    }
}
