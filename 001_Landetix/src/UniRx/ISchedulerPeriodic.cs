/*
 * Runs an action repeatedly at the given period; disposing the result stops the repetition.
 */
using System;

namespace UniRx
{
    public interface ISchedulerPeriodic
    {
        IDisposable SchedulePeriodic(TimeSpan period, Action action);
    }
}
