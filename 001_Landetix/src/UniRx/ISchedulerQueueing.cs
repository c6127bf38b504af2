/*
 * Queues an action together with its state, which the given ICancelable can cancel.
 */
using System;

namespace UniRx
{
    // for CurrentThreadScheduler
    public interface ISchedulerQueueing
    {
        void ScheduleQueueing<T>(ICancelable cancel, T state, Action<T> action);
    }
}
