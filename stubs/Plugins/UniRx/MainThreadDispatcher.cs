// Stand-in for the UniRx plug-in: MainThreadDispatcher, a component on its own game object that
// runs, on the engine's frames, the actions posted to it from any thread and the coroutines of
// Observable.FromCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static readonly object gate = new object();
        static readonly Queue<Action> actions = new Queue<Action>();
        static MainThreadDispatcher instance;

        /// <summary>Creates the dispatcher's game object once; call it from the main thread.</summary>
        public static void Initialize()
        {
            if (instance == null)
            {
                var host = new GameObject("MainThreadDispatcher");
                instance = host.AddComponent<MainThreadDispatcher>();
                DontDestroyOnLoad(host);
            }
        }

        /// <summary>Queues the action for the dispatcher's next Update.</summary>
        public static void Post(Action action)
        {
            lock (gate)
            {
                actions.Enqueue(action);
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            Initialize();
            return ((MonoBehaviour)instance).StartCoroutine(routine);
        }

        void Update()
        {
            while (true)
            {
                Action action;
                lock (gate)
                {
                    if (actions.Count == 0) return;
                    action = actions.Dequeue();
                }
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

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
