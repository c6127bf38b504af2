namespace TeldaRel.Transaction
{
    /// <summary>
    /// A transaction that reaches no server and ends with the error it is given, so that an error
    /// found by the game goes through the same handling (dialogs, TransactionFail) as one of the
    /// server's.
    /// </summary>
    public class ErrorTransactionObject : TransactionObject
    {
        private readonly TransactionError error;

        public ErrorTransactionObject(TransactionError error)
        {
            this.error = error;
        }

        protected override void SendRequest()
        {
            this.ErrorObj = this.error;
            this.Status = TransactionStatus.ERROR;
        }
    }
}
