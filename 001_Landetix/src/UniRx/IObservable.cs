/*
 * UniRx's own observable contract. Inside namespace UniRx, IObserver resolves to UniRx.IObserver
 * rather than System's.
 */
using System;

namespace UniRx
{
    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }
}
