/*
 * A command whose handlers return observables; CanExecute exposes as a reactive property whether
 * Execute is allowed.
 */
using System;

namespace UniRx
{
    public interface IAsyncReactiveCommand<T>
    {
        IReadOnlyReactiveProperty<bool> CanExecute { get; }
        IDisposable Execute(T parameter);
        IDisposable Subscribe(Func<T, IObservable<Unit>> asyncAction);
    }
}
