/*
 * Returns a stream of messages of type T that subscribers receive.
 */
using System;

namespace UniRx
{
    public interface IMessageReceiver
    {
        // usage: MessageBroker.Default.Receive<T>().Subscribe();
        IObservable<T> Receive<T>();
    }
}
