// Stand-in for the UniRx plug-in: the Observable operators that the game calls (Create,
// FromCoroutine, WhenAll, Where, SkipWhile, Take, FirstOrDefault, SubscribeOn,
// ObserveOnMainThread, Subscribe, AddTo), built on the game's own UniRx interfaces. Coroutines
// and main-thread work run on the engine's frames through MainThreadDispatcher.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Each subscription calls subscribe with its observer; a null result is allowed.</summary>
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            // The observer is passed on unwrapped in this stub. Calls made after OnCompleted or
            // OnError still reach it unless it guards itself. UniRx's Create wraps the observer,
            // so such calls are dropped and the subscription is disposed.
            return new AnonymousObservable<T>(subscribe);
        }

        /// <summary>Runs the coroutine on the engine's frames, then sends one Unit and completes.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Create<Unit>(observer =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.StartCoroutine(Run(coroutine(), observer, cancel));
                return cancel;
            });
        }

        static IEnumerator Run(IEnumerator coroutine, IObserver<Unit> observer, BooleanDisposable cancel)
        {
            // An exception from MoveNext escapes into the engine's coroutine in this stub, and the
            // observer never hears of it. UniRx catches it and sends it to OnError.
            while (!cancel.IsDisposed && coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            if (!cancel.IsDisposed)
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }
        }

        /// <summary>Sends the last value of every source, in their order, once all have completed.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return Create<T[]>(observer =>
            {
                var values = new T[sources.Length];
                var subscriptions = new CompositeSink();
                int completed = 0;
                bool failed = false;
                if (sources.Length == 0)
                {
                    observer.OnNext(values);
                    observer.OnCompleted();
                    return subscriptions;
                }
                for (int i = 0; i < sources.Length; i++)
                {
                    int index = i;
                    subscriptions.Add(sources[i].Subscribe(new AnonymousObserver<T>(
                        value => values[index] = value,
                        error =>
                        {
                            if (failed) return;
                            failed = true;
                            observer.OnError(error);
                            subscriptions.Dispose();
                        },
                        () =>
                        {
                            if (failed || ++completed != sources.Length) return;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        })));
                }
                return subscriptions;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Operator<T, T>(source, (sink, value) =>
            {
                if (predicate(value)) sink.Next(value);
            });
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(observer =>
            {
                bool skipping = true;
                return new Sink<T, T>(observer, (sink, value) =>
                {
                    if (skipping && predicate(value)) return;
                    skipping = false;
                    sink.Next(value);
                }).Run(source);
            });
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Create<T>(observer =>
            {
                // A count of zero or less still lets the first value through before completing in
                // this stub. UniRx completes at once for zero and throws
                // ArgumentOutOfRangeException for a negative count.
                int left = count;
                return new Sink<T, T>(observer, (sink, value) =>
                {
                    left--;
                    sink.Next(value);
                    if (left <= 0) sink.Complete();
                }).Run(source);
            });
        }

        /// <summary>Sends the first value, or default(T) if the source completes with none.</summary>
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
        {
            return Create<T>(observer =>
            {
                var sink = new Sink<T, T>(observer, (s, value) =>
                {
                    s.Next(value);
                    s.Complete();
                });
                sink.OnDone = () => sink.Next(default(T));
                return sink.Run(source);
            });
        }

        /// <summary>Subscribes to the source through the scheduler, e.g. on a thread-pool thread.</summary>
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return Create<T>(observer =>
            {
                var subscription = new SerialSink();
                var scheduled = scheduler.Schedule(() => subscription.Set(source.Subscribe(observer)));
                return new AnonymousDisposable(() =>
                {
                    scheduled.Dispose();
                    subscription.Dispose();
                });
            });
        }

        /// <summary>Hands every notification to the main thread, on the engine's next frame.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            MainThreadDispatcher.Initialize();
            return Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) observer.OnNext(value); }),
                    error => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) observer.OnError(error); }),
                    () => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) observer.OnCompleted(); })));
                return new AnonymousDisposable(() =>
                {
                    cancel.Dispose();
                    subscription.Dispose();
                });
            });
        }

        static IObservable<TResult> Operator<TSource, TResult>(IObservable<TSource> source, Action<Sink<TSource, TResult>, TSource> onNext)
        {
            return Create<TResult>(observer => new Sink<TSource, TResult>(observer, onNext).Run(source));
        }
    }

    public static class ObservableExtensions
    {
        /// <summary>Subscribes with no handlers; an error is thrown again.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(_ => { }, Rethrow, () => { }));
        }

        /// <summary>Subscribes with a value handler; an error is thrown again.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Rethrow, () => { }));
        }

        /// <summary>Subscribes with a value handler and an error handler.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, () => { }));
        }

        static void Rethrow(Exception error)
        {
            throw error;
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the game object is destroyed, or at once if there is none.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }

    class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subscribe(observer) ?? new BooleanDisposable();
        }
    }

    class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped) onNext(value);
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            onError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            onCompleted();
        }
    }

    /// <summary>
    /// Sits between an operator's source and its observer: it forwards what the operator lets
    /// through, and drops its subscription to the source once it has completed or failed.
    /// </summary>
    class Sink<TSource, TResult> : IObserver<TSource>, IDisposable
    {
        readonly IObserver<TResult> observer;
        readonly Action<Sink<TSource, TResult>, TSource> onNext;
        IDisposable upstream;
        bool stopped;
        bool disposed;

        /// <summary>Called when the source completes, before the completion is passed on.</summary>
        public Action OnDone;

        public Sink(IObserver<TResult> observer, Action<Sink<TSource, TResult>, TSource> onNext)
        {
            this.observer = observer;
            this.onNext = onNext;
        }

        public IDisposable Run(IObservable<TSource> source)
        {
            var subscription = source.Subscribe(this);
            if (disposed)
            {
                subscription.Dispose();
            }
            else
            {
                upstream = subscription;
            }
            return this;
        }

        public void Next(TResult value)
        {
            if (!stopped) observer.OnNext(value);
        }

        public void Complete()
        {
            if (stopped) return;
            stopped = true;
            observer.OnCompleted();
            Dispose();
        }

        void IObserver<TSource>.OnNext(TSource value)
        {
            if (stopped) return;
            try
            {
                onNext(this, value);
            }
            catch (Exception error)
            {
                ((IObserver<TSource>)this).OnError(error);
            }
        }

        void IObserver<TSource>.OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            Dispose();
            observer.OnError(error);
        }

        void IObserver<TSource>.OnCompleted()
        {
            if (stopped) return;
            if (OnDone != null) OnDone();
            Complete();
        }

        public void Dispose()
        {
            disposed = true;
            if (upstream != null)
            {
                upstream.Dispose();
                upstream = null;
            }
        }
    }

    class BooleanDisposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    class AnonymousDisposable : IDisposable
    {
        Action dispose;

        public AnonymousDisposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            var action = System.Threading.Interlocked.Exchange(ref dispose, null);
            if (action != null) action();
        }
    }

    /// <summary>Holds a subscription that may be set from another thread.</summary>
    class SerialSink : IDisposable
    {
        readonly object gate = new object();
        IDisposable current;
        bool disposed;

        public void Set(IDisposable value)
        {
            bool dispose;
            lock (gate)
            {
                dispose = disposed;
                if (!disposed) current = value;
            }
            if (dispose && value != null) value.Dispose();
        }

        public void Dispose()
        {
            IDisposable old;
            lock (gate)
            {
                disposed = true;
                old = current;
                current = null;
            }
            if (old != null) old.Dispose();
        }
    }

    class CompositeSink : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;

        public void Add(IDisposable item)
        {
            if (disposed) item.Dispose();
            else items.Add(item);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            foreach (var item in items) item.Dispose();
            items.Clear();
        }
    }
}
