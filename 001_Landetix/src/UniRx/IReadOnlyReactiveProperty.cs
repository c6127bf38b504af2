using System;

namespace UniRx
{
    /// <summary>
    /// Readonly ReactiveProperty interface.
    /// </summary>
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        /// <summary>
        /// Current value.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// If true can read latest value.
        /// </summary>
        bool HasValue { get; }
    }
}
