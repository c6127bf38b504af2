using System;
using System.Collections;
using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// Sends transactions one at a time, in the order they come. A transaction that gets no usable
    /// answer (timeout, no answer, a server fault) is offered to the player for a retry; one the
    /// server refused is "swallowed": the player is told and the game goes on (OnSwallow). One that
    /// is given up calls TransactionFail and ends with OnError. The game sets the dialogs and hooks
    /// at start-up; a TransactionJob may bring its own (TransactionCommunication).
    /// </summary>
    public static class TransactionManager
    {
        public static Action<TransactionError, Action> PopSwallowDialog;

        public static Action<TransactionError, Action, Action> PopRetryDialog;

        public static Action<TransactionError, Action> TransactionFail;

        public static Action ProcessTransactionQueueFinished;

        public static Action<TransactionOption> BeginCommunication;

        public static Action<TransactionOption> EndCommunication;

        private static readonly Queue<KeyValuePair<TransactionObject, TransactionCommunication>> queue = new Queue<KeyValuePair<TransactionObject, TransactionCommunication>>();

        private static bool isProcessing;

        private static TransactionObject current;

        /// <summary>
        /// Queues the transaction, with the manager's own dialogs, and returns a handle to wait on.
        /// The handle IsSuccess once the transaction has ended with an answer its caller reads: a
        /// success, or a refusal the player was told of (swallowed), whose ErrorObj the caller then
        /// reads. A transaction given up (TransactionFail) never is.
        /// </summary>
        public static ITransactionRequest EnqueueAndExec(TransactionObject transaction)
        {
            Enqueue(transaction, null);
            return new RequestHandle(transaction);
        }

        private sealed class RequestHandle : ITransactionRequest
        {
            private readonly TransactionObject transaction;

            public RequestHandle(TransactionObject transaction)
            {
                this.transaction = transaction;
            }

            public bool IsDone { get { return this.transaction.IsDone; } }

            public bool IsSuccess { get { return this.transaction.IsSuccess || (this.transaction.IsDone && this.transaction.IsSwallowed); } }

            public TransactionError ErrorObj { get { return this.transaction.ErrorObj; } }

            public TransactionStatus Status { get { return this.transaction.Status; } }

            public Dao[] DaoArray { get { return this.transaction.DaoArray; } }
        }

        internal static ITransactionRequest Enqueue(TransactionObject transaction, TransactionCommunication communication)
        {
            // One queued while the current one awaits its answer may come from that one's sending (such
            // as the session an event server call posts first): behind it, it would wait for ever.
            if (current != null && !current.IsSettled && current.SendsOthersFirst)
            {
                JobManager.Run(new Job(Execute(transaction, communication), "TransactionManager"));
                return transaction;
            }
            queue.Enqueue(new KeyValuePair<TransactionObject, TransactionCommunication>(transaction, communication));
            if (!isProcessing)
            {
                isProcessing = true;
                JobManager.Run(new Job(ProcessQueue(), "TransactionManager"));
            }
            return transaction;
        }

        private static IEnumerator ProcessQueue()
        {
            Action finished = null;
            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                current = next.Key;
                yield return Execute(next.Key, next.Value);
                current = null;
                finished = next.Value != null ? next.Value.ProcessTransactionQueueFinished : ProcessTransactionQueueFinished;
            }
            isProcessing = false;
            if (finished != null)
            {
                finished();
            }
        }

        private static IEnumerator Execute(TransactionObject transaction, TransactionCommunication communication)
        {
            var option = new TransactionOption(transaction);
            Action<TransactionOption> begin = !transaction.ShowsIndicator ? null : communication != null ? communication.BeginCommunication : BeginCommunication;
            Action<TransactionOption> end = !transaction.ShowsIndicator ? null : communication != null ? communication.EndCommunication : EndCommunication;

            while (true)
            {
                if (begin != null)
                {
                    begin(option);
                }
                transaction.Send();
                while (!transaction.IsSettled)
                {
                    yield return null;
                    transaction.JudgeTimeout();
                }
                if (end != null)
                {
                    end(option);
                }

                if (transaction.Status == TransactionStatus.SUCCESS)
                {
                    transaction.Finish(false);
                    yield break;
                }

                TransactionError error = transaction.ErrorObj ?? new TransactionError(TransactionError.ErrorType.Unknown, "Transaction failed: " + transaction);
                bool retry = false;
                bool answered = false;
                if (IsRetryable(transaction, error))
                {
                    if (communication != null && communication.PopRetryDialog != null)
                    {
                        communication.PopRetryDialog(error, r => { retry = r; answered |= r; }, t => { answered |= t; });
                    }
                    else if (communication == null && PopRetryDialog != null)
                    {
                        PopRetryDialog(error, () => { retry = true; answered = true; }, () => { answered = true; });
                    }
                    else
                    {
                        answered = true;
                    }
                    while (!answered)
                    {
                        yield return null;
                    }
                    if (retry)
                    {
                        continue;
                    }
                }
                else if (communication != null ? communication.PopSwallowDialog != null : PopSwallowDialog != null)
                {
                    if (communication != null)
                    {
                        communication.PopSwallowDialog(error, c => { answered |= c; });
                    }
                    else
                    {
                        PopSwallowDialog(error, () => { answered = true; });
                    }
                    while (!answered)
                    {
                        yield return null;
                    }
                    transaction.Finish(true);
                    yield break;
                }

                if (communication != null && communication.TransactionFail != null)
                {
                    communication.TransactionFail(error);
                }
                else if (communication == null && TransactionFail != null)
                {
                    TransactionFail(error, null);
                }
                transaction.Finish(false);
                yield break;
            }
        }

        /// <summary>
        /// True when the server gave no usable answer: a timeout, no answer at all, or a fault of
        /// the server; or when the error itself asks for a retry.
        /// </summary>
        internal static bool IsRetryable(TransactionObject transaction, TransactionError error)
        {
            return transaction.Status == TransactionStatus.FAILED
                || error.ErrorHandleStrategy == ErrorHandleStrategy.RETRY_AND_RETURN_TO_TITLE
                || error.TransactionErrorType == TransactionErrorType.Timeout
                || error.TransactionErrorType == TransactionErrorType.ServerError
                || (error.TransactionErrorType == TransactionErrorType.Sakasho && (error.ResponseCode == 0 || error.ResponseCode >= 500));
        }
    }
}
