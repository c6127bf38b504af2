using System;
using System.Collections;
using TeldaRel.Transaction;

namespace TeldaRel
{
    /// <summary>
    /// The common run of every job: it raises Start, runs Process, records the result and raises
    /// End. A job runs once; starting it again only waits for the first run.
    /// </summary>
    public abstract class JobBase : IJob
    {
        public const string DefaultName = "Anonymous";

        private string name = DefaultName;

        public string Name
        {
            get { return this.name; }
            protected set { this.name = value ?? DefaultName; }
        }

        public bool IsStarted { get; private set; }

        public bool IsDone { get; private set; }

        public bool IsSuccess { get; protected set; }

        public TransactionError ErrorObj { get; protected set; }

        public long StartTime { get; private set; }

        public event EventHandler<NotifyEventArgs<long>> Start;

        public event EventHandler<NotifyEventArgs<long>> End;

        /// <summary>
        /// The job's own work. It sets IsSuccess and ErrorObj; an exception ends the job as failed.
        /// </summary>
        protected abstract IEnumerator Process();

        public IEnumerator Execute()
        {
            if (this.IsStarted)
            {
                yield return this;
                yield break;
            }

            this.IsStarted = true;
            this.StartTime = Now();
            if (this.Start != null)
            {
                this.Start(this, new NotifyEventArgs<long>(this.StartTime));
            }

            yield return this.Process();

            this.Finish(this.IsSuccess, this.ErrorObj);
        }

        public void Abort(Exception exception)
        {
            UnityEngine.Debug.LogError("Job " + this.Name + " failed: " + exception);
            this.Finish(false, this.ErrorObj ?? new TransactionError(TransactionError.ErrorType.Unknown, exception.Message));
        }

        private void Finish(bool isSuccess, TransactionError error)
        {
            if (this.IsDone)
            {
                return;
            }
            this.IsSuccess = isSuccess;
            this.ErrorObj = isSuccess ? null : error;
            this.IsDone = true;
            if (this.End != null)
            {
                this.End(this, new NotifyEventArgs<long>(Now()));
            }
        }

        /// <summary>
        /// Waits for the job to end: runs it first if nobody has.
        /// </summary>
        protected static IEnumerator RunAndWait(IJob job)
        {
            JobManager.Run(job);
            while (!job.IsDone)
            {
                yield return null;
            }
        }

        private static long Now()
        {
            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }

        // IEnumerator: a coroutine that yields this job waits while it runs.
        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !this.IsDone;
        }

        void IEnumerator.Reset()
        {
        }

        public override string ToString()
        {
            return this.GetType().Name + "(" + this.Name + ")";
        }
    }
}
