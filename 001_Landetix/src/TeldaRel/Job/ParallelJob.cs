using System.Collections;
using System.Collections.Generic;

namespace TeldaRel
{
    /// <summary>
    /// Starts all its jobs at once and ends when all have ended. It succeeds when all succeeded;
    /// ErrorObj is that of the first failed job, in the order they were added.
    /// </summary>
    public class ParallelJob : JobBase
    {
        private readonly List<IJob> jobs = new List<IJob>();

        public ParallelJob(string name = DefaultName)
        {
            this.Name = name;
        }

        public void AddJob(IJob job)
        {
            this.jobs.Add(job);
        }

        protected override IEnumerator Process()
        {
            foreach (IJob job in this.jobs)
            {
                JobManager.Run(job);
            }

            foreach (IJob job in this.jobs)
            {
                while (!job.IsDone)
                {
                    yield return null;
                }
            }

            this.IsSuccess = true;
            foreach (IJob job in this.jobs)
            {
                if (!job.IsSuccess)
                {
                    this.IsSuccess = false;
                    this.ErrorObj = job.ErrorObj;
                    break;
                }
            }
        }
    }
}
