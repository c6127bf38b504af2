using System;

namespace UniRx
{
    /// <summary>
    /// Grouped observable
    /// </summary>
    public interface IGroupedObservable<TKey, TElement> : IObservable<TElement>
    {
        /// <summary>
        /// Gets the common key.
        /// </summary>
        TKey Key { get; }
    }
}
