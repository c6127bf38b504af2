/*
 * Registers a handler for messages of type T that returns IObservable<Unit>; disposing the result
 * unsubscribes it.
 */
using System;

namespace UniRx
{

    public interface IAsyncMessageReceiver
    {
        IDisposable Subscribe<T>(Func<T, IObservable<Unit>> asyncMessageReceiver);
    }
}
