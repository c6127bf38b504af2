using System.Collections;

namespace TeldaRel
{
    /// <summary>
    /// A job around an AsyncFunction: it makes the call and waits until the result is finalized,
    /// then ends with that result. A subclass hands its function to Initialized in its constructor.
    /// </summary>
    public abstract class ResultfulJob<T> : JobBase where T : IWaitObject
    {
        private AsyncFunction<T> function;

        public T AsyncResult
        {
            get { return this.function != null ? this.function.AsyncResult : default(T); }
        }

        protected void Initialized(AsyncFunction<T> function, string name)
        {
            this.function = function;
            this.Name = name;
        }

        protected override IEnumerator Process()
        {
            T result = this.function.Call();
            while (result != null && !result.IsDone)
            {
                yield return null;
            }
            this.IsSuccess = result != null && result.IsSuccess;
            this.ErrorObj = result != null ? result.ErrorObj : null;
        }
    }
}
