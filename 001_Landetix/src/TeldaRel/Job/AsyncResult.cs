using TeldaRel.Transaction;

namespace TeldaRel
{
    /// <summary>
    /// The result of an asynchronous call: empty until the call's end hands it to Finalized.
    /// </summary>
    public class AsyncResult : IWaitObject
    {
        public bool IsDone { get; protected set; }

        public bool IsSuccess { get; protected set; }

        public TransactionError ErrorObj { get; protected set; }

        /// <summary>
        /// Ends the call: a null error is a success.
        /// </summary>
        public void Finalized(TransactionError error)
        {
            this.ErrorObj = error;
            this.IsSuccess = error == null;
            this.IsDone = true;
        }
    }
}
