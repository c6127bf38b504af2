using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaRel
{
    /// <summary>
    /// Runs jobs as coroutines of the engine, on its one behaviour (made on first use and kept
    /// across scenes). Run starts a job at once, up to its first wait. A job's coroutine may yield another coroutine or a job (run in place and
    /// waited for) or anything the engine waits on (null, WaitForSeconds...). An exception ends that
    /// job as failed instead of leaving it unfinished.
    /// </summary>
    public class JobManager : Singleton<JobManager>
    {
        /// <summary>
        /// Starts the job unless it has started already, and returns the engine's coroutine that
        /// ends with it, so a coroutine can yield it to wait for the job's end.
        /// </summary>
        public static Coroutine Run(IJob job)
        {
            if (job == null)
            {
                return null;
            }
            return Instance.StartCoroutine(job.IsStarted ? (IEnumerator)job : new Runner(job));
        }

        /// <summary>
        /// Steps a job's coroutine and the coroutines it yields, and hands the engine what they wait on.
        /// </summary>
        private class Runner : IEnumerator
        {
            private readonly IJob job;

            private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

            public Runner(IJob job)
            {
                this.job = job;
                this.stack.Push(job.Execute());
            }

            public object Current { get; private set; }

            public bool MoveNext()
            {
                this.Current = null;
                try
                {
                    while (this.stack.Count > 0)
                    {
                        IEnumerator top = this.stack.Peek();
                        if (!top.MoveNext())
                        {
                            this.stack.Pop();
                            continue;
                        }

                        var nested = top.Current as IEnumerator;
                        if (nested == null)
                        {
                            this.Current = top.Current;
                            return true;
                        }
                        var nestedJob = nested as IJob;
                        if (nestedJob != null && !nestedJob.IsStarted)
                        {
                            Run(nestedJob);
                        }
                        this.stack.Push(nested);
                    }
                }
                catch (Exception exception)
                {
                    this.stack.Clear();
                    this.job.Abort(exception);
                }
                return false;
            }

            public void Reset()
            {
            }
        }
    }
}
