using System;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// How one job's transactions talk to the player about communication and its errors; a null
    /// part leaves that step out. The retry dialog answers through its two flags (retry, go to the
    /// title), the swallow dialog through its confirmation flag.
    /// </summary>
    public class TransactionCommunication
    {
        public TransactionCommunication(
            Action<TransactionOption> beginCommunication,
            Action<TransactionOption> endCommunication,
            Action<TransactionError> transactionFail,
            Action<TransactionError, Action<bool>, Action<bool>> popRetryDialog,
            Action<TransactionError, Action<bool>> popSwallowDialog,
            Action processTransactionQueueFinished)
        {
            this.BeginCommunication = beginCommunication;
            this.EndCommunication = endCommunication;
            this.TransactionFail = transactionFail;
            this.PopRetryDialog = popRetryDialog;
            this.PopSwallowDialog = popSwallowDialog;
            this.ProcessTransactionQueueFinished = processTransactionQueueFinished;
        }

        public Action<TransactionOption> BeginCommunication { get; private set; }

        public Action<TransactionOption> EndCommunication { get; private set; }

        public Action<TransactionError> TransactionFail { get; private set; }

        public Action<TransactionError, Action<bool>, Action<bool>> PopRetryDialog { get; private set; }

        public Action<TransactionError, Action<bool>> PopSwallowDialog { get; private set; }

        public Action ProcessTransactionQueueFinished { get; private set; }
    }
}
