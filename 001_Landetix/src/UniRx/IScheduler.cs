using System;

namespace UniRx
{
    /// <summary>
    /// Now is a DateTimeOffset, and each Schedule returns an IDisposable that cancels the pending
    /// action.
    /// </summary>
    public interface IScheduler
    {
        /// <summary>
        /// Gets the scheduler's notion of current time.
        /// </summary>
        DateTimeOffset Now { get; }

        /// <summary>
        /// Schedules the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        IDisposable Schedule(Action action);

        /// <summary>
        /// Schedules the specified due time.
        /// </summary>
        /// <param name="dueTime">The due time.</param>
        /// <param name="action">The action.</param>
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }
}
