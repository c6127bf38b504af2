using System.Collections;
using System.Collections.Generic;

namespace TeldaRel
{
    /// <summary>
    /// Runs its jobs one after another. Once one fails, the rest are skipped, except those added
    /// with runAfterError, which still run (an error dialog, say). It succeeds when every job that
    /// ran succeeded; ErrorObj is the first failure's.
    /// </summary>
    public class SerializeJob : JobBase
    {
        private readonly List<KeyValuePair<IJob, bool>> jobs = new List<KeyValuePair<IJob, bool>>();

        public SerializeJob(string name = DefaultName)
        {
            this.Name = name;
        }

        /// <summary>
        /// The job that runs now, or null.
        /// </summary>
        public IJob CurrentJob { get; private set; }

        public void AddJob(IJob job, bool runAfterError = false)
        {
            this.jobs.Add(new KeyValuePair<IJob, bool>(job, runAfterError));
        }

        protected override IEnumerator Process()
        {
            bool failed = false;
            for (int i = 0; i < this.jobs.Count; i++)
            {
                IJob job = this.jobs[i].Key;
                if (job == null || (failed && !this.jobs[i].Value))
                {
                    continue;
                }

                this.CurrentJob = job;
                yield return RunAndWait(job);
                this.CurrentJob = null;

                if (!job.IsSuccess && !failed)
                {
                    failed = true;
                    this.ErrorObj = job.ErrorObj;
                }
            }
            this.IsSuccess = !failed;
        }
    }
}
