using System;
using System.Collections;
using System.Collections.Generic;

namespace TeldaRel
{
    /// <summary>
    /// Runs jobs over the engine's frames. Run starts a job at once, up to its first wait, and
    /// Update (called once a frame by JobManagerBehaviour) moves every running job on by one frame.
    /// A job's coroutine may yield null (next frame), another coroutine or job (runs it and waits
    /// for it) or any other engine object (next frame). An exception ends that job as failed.
    /// </summary>
    public static class JobManager
    {
        private class Runner
        {
            public IJob Job;
            public Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        }

        private static readonly List<Runner> runners = new List<Runner>();

        /// <summary> How many jobs are running. </summary>
        public static int Count
        {
            get { return runners.Count; }
        }

        /// <summary>
        /// Starts the job unless it has started already, and returns it, so a coroutine can
        /// yield it to wait for its end.
        /// </summary>
        public static IJob Run(IJob job)
        {
            if (job == null || job.IsStarted)
            {
                return job;
            }

            JobManagerBehaviour.EnsureCreated();

            var runner = new Runner { Job = job };
            runner.Stack.Push(job.Execute());
            if (Step(runner))
            {
                runners.Add(runner);
            }
            return job;
        }

        /// <summary>
        /// Moves every running job on by one frame.
        /// </summary>
        public static void Update()
        {
            Runner[] current = runners.ToArray();
            foreach (Runner runner in current)
            {
                if (!Step(runner))
                {
                    runners.Remove(runner);
                }
            }
        }

        /// <summary>
        /// Runs the job's coroutines up to their next wait; false once the job has ended.
        /// </summary>
        private static bool Step(Runner runner)
        {
            try
            {
                while (runner.Stack.Count > 0)
                {
                    IEnumerator top = runner.Stack.Peek();
                    if (!top.MoveNext())
                    {
                        runner.Stack.Pop();
                        continue;
                    }

                    var nested = top.Current as IEnumerator;
                    if (nested == null)
                    {
                        return true;
                    }
                    var nestedJob = nested as IJob;
                    if (nestedJob != null && !nestedJob.IsStarted)
                    {
                        Run(nestedJob);
                    }
                    runner.Stack.Push(nested);
                }
            }
            catch (Exception exception)
            {
                runner.Stack.Clear();
                runner.Job.Abort(exception);
            }
            return false;
        }
    }
}
