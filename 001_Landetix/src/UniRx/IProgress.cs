namespace UniRx
{
    /// <summary>
    /// Represents a provider for progress updates.
    /// </summary>
    public interface IProgress<T>
    {
        /// <summary>
        /// Reports a progress update.
        /// </summary>
        void Report(T value);
    }
}
