using System;
using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// Watches another job (running it if nobody has) and, when it fails, reports its error: to the
    /// exception logger, and to the player through the communication's TransactionFail (the error
    /// dialog and the way back to the title). Nothing happens when the job succeeds.
    /// </summary>
    public class AsyncErrorTransactionJob : JobBase
    {
        private readonly IJob watched;

        private readonly TransactionCommunication communication;

        private readonly Action<Exception> exceptionLogger;

        public AsyncErrorTransactionJob(IJob watched, string name, TransactionCommunication communication, Action<Exception> exceptionLogger)
        {
            this.watched = watched;
            this.Name = name;
            this.communication = communication;
            this.exceptionLogger = exceptionLogger;
        }

        protected override IEnumerator Process()
        {
            yield return RunAndWait(this.watched);
            if (!this.watched.IsSuccess)
            {
                TransactionError error = this.watched.ErrorObj ?? new TransactionError(TransactionError.ErrorType.Unknown, "Job " + this.watched.Name + " failed");
                if (this.exceptionLogger != null)
                {
                    this.exceptionLogger(new Exception("Job " + this.watched.Name + " failed: " + error));
                }
                if (this.communication != null && this.communication.TransactionFail != null)
                {
                    this.communication.TransactionFail(error);
                }
            }
            this.IsSuccess = true;
        }
    }
}
