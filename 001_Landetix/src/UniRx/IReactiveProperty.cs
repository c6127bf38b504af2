using System;

namespace UniRx
{
    /// <summary>
    /// Push only latest value and notify value is changed.
    /// </summary>
    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IObservable<T>
    {
        /// <summary>
        /// The new modifier hides the read-only Value so that a setter can be added.
        /// </summary>
        new T Value { get; set; }
    }
}
