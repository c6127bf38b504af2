using System;
using System.Collections;

namespace TeldaRel
{
    /// <summary>
    /// A job made of one coroutine or one action. It succeeds unless the work throws.
    /// </summary>
    public class Job : JobBase
    {
        private readonly IEnumerator routine;

        private readonly Action action;

        public Job(IEnumerator routine, string name = DefaultName)
        {
            this.routine = routine;
            this.Name = name;
        }

        public Job(Action action, string name = DefaultName)
        {
            this.action = action;
            this.Name = name;
        }

        protected override IEnumerator Process()
        {
            if (this.action != null)
            {
                this.action();
            }
            if (this.routine != null)
            {
                yield return this.routine;
            }
            this.IsSuccess = true;
        }
    }
}
