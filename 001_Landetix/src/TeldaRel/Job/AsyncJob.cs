using System;
using System.Collections;

namespace TeldaRel
{
    /// <summary>
    /// A job around a function that starts some work and returns its wait object: the job waits
    /// until that object is done and ends with its result. AsyncResult is null until the job starts.
    /// </summary>
    public class AsyncJob<T> : JobBase where T : IWaitObject
    {
        private readonly Func<T> function;

        public AsyncJob(Func<T> function, string name = DefaultName)
        {
            this.function = function;
            this.Name = name;
        }

        public T AsyncResult { get; private set; }

        /// <summary>The job has started its work and waits on it.</summary>
        public bool IsBusy { get { return this.IsStarted && !this.IsDone && this.AsyncResult != null; } }

        protected override IEnumerator Process()
        {
            this.AsyncResult = this.function();
            while (this.AsyncResult != null && !this.AsyncResult.IsDone)
            {
                yield return null;
            }
            this.IsSuccess = this.AsyncResult != null && this.AsyncResult.IsSuccess;
            this.ErrorObj = this.AsyncResult != null ? this.AsyncResult.ErrorObj : null;
        }
    }
}
