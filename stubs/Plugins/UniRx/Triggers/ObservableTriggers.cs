// Stand-in for the UniRx plug-in: the triggers that turn a game object's engine messages into
// streams (UpdateAsObservable) and dispose subscriptions when it is destroyed (AddTo).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>A Unit on every Update of the component's game object, completing when it is destroyed.</summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            var trigger = component.gameObject.GetComponent<ObservableUpdateTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableUpdateTrigger>();
            }
            return trigger.UpdateAsObservable();
        }
    }

    public class ObservableUpdateTrigger : MonoBehaviour
    {
        readonly List<IObserver<Unit>> observers = new List<IObserver<Unit>>();

        public IObservable<Unit> UpdateAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                observers.Add(observer);
                return new AnonymousDisposable(() => observers.Remove(observer));
            });
        }

        void Update()
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(Unit.Default);
            }
        }

        void OnDestroy()
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnCompleted();
            }
            observers.Clear();
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly List<IDisposable> disposables = new List<IDisposable>();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            disposables.Add(disposable);
        }

        void OnDestroy()
        {
            foreach (var disposable in disposables)
            {
                disposable.Dispose();
            }
            disposables.Clear();
        }
    }
}
