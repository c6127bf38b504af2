using System.Collections;

namespace TeldaRel
{
    /// <summary>
    /// Waits for a job that runs elsewhere (starting it if nobody has) and ends with its result.
    /// </summary>
    public class WaitJob : JobBase
    {
        private readonly IJob target;

        public WaitJob(IJob target, string name = DefaultName)
        {
            this.target = target;
            this.Name = name;
        }

        protected override IEnumerator Process()
        {
            yield return RunAndWait(this.target);
            this.IsSuccess = this.target.IsSuccess;
            this.ErrorObj = this.target.ErrorObj;
        }
    }
}
