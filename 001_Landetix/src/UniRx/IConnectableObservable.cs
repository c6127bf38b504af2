using System;

namespace UniRx
{
    /// <summary>
    /// Subscribing alone does not start the source; Connect does, and the returned handle manages
    /// that connection.
    /// </summary>
    public interface IConnectableObservable<T> : IObservable<T>
    {
        /// <summary>
        /// Connects the observable wrapper to its source. All subscribed observers will receive values as soon as the subscription to the source occurs.
        /// </summary>
        /// <returns>Connection to manage lifetime.</returns>
        IDisposable Connect();
    }
}
