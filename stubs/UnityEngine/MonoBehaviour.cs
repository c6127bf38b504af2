// Stand-in for the game engine (UnityEngine): the base of the game's scripts.
// Its messages (Awake, OnEnable, Start, Update, ...) are called by reflection from Lifecycle and
// PlayerLoop; coroutines and Invoke are stepped by PlayerLoop, frame by frame.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awake, m_OnEnabled, m_Started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!gameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            Lifecycle.Invoke(this, methodName, value, out var result);
            if (!(result is IEnumerator routine))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            if (!gameObject.activeInHierarchy) return StartCoroutine(routine);
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutines(this, c => c == routine);

        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutines(this, c => c.m_Routine == routine);

        public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, c => c.m_MethodName == methodName);

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => PlayerLoop.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvokes(this, methodName);

        public bool IsInvoking() => PlayerLoop.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => PlayerLoop.IsInvoking(this, methodName);
    }
}
