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
                var cancel = new BooleanDisposable();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => Run(action, cancel));
                return cancel;
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                if (dueTime <= TimeSpan.Zero)
                {
                    return Schedule(action);
                }
                var cancel = new BooleanDisposable();
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    lock (timers) timers.Remove(timer);
                    timer.Dispose();
                    Run(action, cancel);
                }, null, Timeout.Infinite, Timeout.Infinite);
                // Held until it fires, so that the collector does not take the timer first.
                lock (timers) timers.Add(timer);
                timer.Change(dueTime, Timeout.InfiniteTimeSpan);
                return cancel;
            }

            static readonly System.Collections.Generic.HashSet<Timer> timers = new System.Collections.Generic.HashSet<Timer>();

            static void Run(Action action, BooleanDisposable cancel)
            {
                if (cancel.IsDisposed) return;
                try
                {
                    action();
                }
                catch (Exception error)
                {
                    Debug.LogException(error);
                }
            }
        }
    }
}
