using System;
using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary> Why a TransactionJob failed. </summary>
    public enum TransactionJobErrorType
    {
        /// <summary> The server refused the transaction. </summary>
        TransactionJobError,
        /// <summary> No usable answer came: worth trying again. </summary>
        TransactionJobNetworkError,
        TrackingIdError,
    }

    /// <summary> The error of a failed TransactionJob. </summary>
    public class TransactionJobError : TransactionError
    {
        public TransactionJobError(TransactionJobErrorType transactionJobErrorType, TransactionError cause)
            : base(ErrorType.Unknown, cause != null ? cause.ErrorMessage : null)
        {
            this.TransactionJobErrorType = transactionJobErrorType;
            this.Cause = cause;
            if (cause != null)
            {
                this.TransactionErrorType = cause.TransactionErrorType;
                this.ApiCode = cause.ApiCode;
                this.ErrorCode = cause.ErrorCode;
                this.ResponseCode = cause.ResponseCode;
                this.ReturnToTitleType = cause.ReturnToTitleType;
                this.ErrorHandleStrategy = cause.ErrorHandleStrategy;
            }
        }

        public TransactionJobErrorType TransactionJobErrorType { get; private set; }

        public TransactionError Cause { get; private set; }
    }

    /// <summary>
    /// A job that sends one transaction through TransactionManager, with its own dialogs and hooks
    /// when given a TransactionCommunication. With a condition, it sends only when the condition
    /// holds at its turn, and succeeds without sending otherwise.
    /// </summary>
    public class TransactionJob : JobBase
    {
        private readonly TransactionObject transaction;

        private readonly TransactionCommunication communication;

        private readonly Func<bool> condition;

        public TransactionJob(TransactionObject transaction, string name = DefaultName, TransactionCommunication communication = null, Func<bool> condition = null)
        {
            this.transaction = transaction;
            this.Name = name;
            this.communication = communication;
            this.condition = condition;
        }

        protected override IEnumerator Process()
        {
            if (this.condition != null && !this.condition())
            {
                this.IsSuccess = true;
                yield break;
            }

            TransactionManager.Enqueue(this.transaction, this.communication);
            while (!this.transaction.IsDone)
            {
                yield return null;
            }

            this.IsSuccess = this.transaction.IsSuccess;
            if (!this.IsSuccess)
            {
                TransactionError cause = this.transaction.ErrorObj;
                bool network = cause == null || TransactionManager.IsRetryable(this.transaction, cause);
                this.ErrorObj = new TransactionJobError(network ? TransactionJobErrorType.TransactionJobNetworkError : TransactionJobErrorType.TransactionJobError, cause);
            }
        }
    }
}
