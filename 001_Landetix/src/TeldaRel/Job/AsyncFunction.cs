namespace TeldaRel
{
    /// <summary>
    /// An asynchronous call: CallFunction starts it and returns the result object, which the
    /// call's callbacks finalize later through AsyncResult.
    /// </summary>
    public abstract class AsyncFunction<T> where T : IWaitObject
    {
        public T AsyncResult { get; private set; }

        protected abstract T CallFunction();

        public T Call()
        {
            this.AsyncResult = this.CallFunction();
            return this.AsyncResult;
        }
    }
}
