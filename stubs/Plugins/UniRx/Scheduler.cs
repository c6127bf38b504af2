// Stand-in for the UniRx plug-in: Scheduler.ThreadPool, which runs work on .NET's thread pool.
// As in the engine, an exception in that work is logged and does not end the program.
using System;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();

        class ThreadPoolScheduler : IScheduler
        {
            public DateTimeOffset Now
            {
                get { return DateTimeOffset.UtcNow; }
            }

            public IDisposable Schedule(Action action)
            {
                return Schedule(TimeSpan.Zero, action);
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                var cancel = new BooleanDisposable();
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    timer.Dispose();
                    if (cancel.IsDisposed) return;
                    try
                    {
                        action();
                    }
                    catch (Exception error)
                    {
                        Debug.LogException(error);
                    }
                }, null, Timeout.Infinite, Timeout.Infinite);
                timer.Change(dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime, Timeout.InfiniteTimeSpan);
                return cancel;
            }
        }
    }
}
