using System;
using System.Threading;

namespace TeldaRel.Transaction
{
    /// <summary> Work that can run off the main thread. </summary>
    public interface IAsyncProcess
    {
        void Process();
    }

    /// <summary>
    /// Runs a piece of work on the thread pool; the main thread waits for IsDone. An exception in
    /// the work is kept in Error.
    /// </summary>
    public class AsyncThreadPoolProcessor
    {
        private readonly IAsyncProcess process;

        private volatile bool isDone;

        public AsyncThreadPoolProcessor(IAsyncProcess process)
        {
            this.process = process;
        }

        public bool IsDone
        {
            get { return this.isDone; }
        }

        public Exception Error { get; private set; }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    this.process.Process();
                }
                catch (Exception exception)
                {
                    this.Error = exception;
                }
                finally
                {
                    this.isDone = true;
                }
            });
        }
    }
}
