/*
 * Receives values through OnNext, followed under Rx rules by at most one OnError or OnCompleted.
 */
using System;

namespace UniRx
{
    public interface IObserver<T>
    {
        void OnCompleted();
        void OnError(Exception error);
        void OnNext(T value);
    }
}
