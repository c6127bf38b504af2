using System;
using System.Collections;

namespace TeldaRel
{
    /// <summary>
    /// A unit of work that JobManager runs over the engine's frames. As an IEnumerator it keeps a
    /// coroutine waiting until the job is done, so "yield return JobManager.Run(job)" waits for it.
    /// </summary>
    public interface IJob : IWaitObject, IEnumerator
    {
        string Name { get; }

        /// <summary> Set once the job has been started. </summary>
        bool IsStarted { get; }

        /// <summary> Time the job started, in milliseconds (the same clock as the Start and End notices). </summary>
        long StartTime { get; }

        event EventHandler<NotifyEventArgs<long>> Start;

        event EventHandler<NotifyEventArgs<long>> End;

        /// <summary> The job's whole run, as a coroutine; JobManager steps it. </summary>
        IEnumerator Execute();

        /// <summary> Ends the job as failed, for an exception that escaped its run. </summary>
        void Abort(Exception exception);
    }
}
