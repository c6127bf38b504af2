// Stand-in for the game engine (UnityEngine): the script lifecycle. Calls a MonoBehaviour's
// messages by name through reflection, as the engine does: Awake when its GameObject is first
// active, OnEnable/OnDisable as it turns on and off, Start before its first Update (PlayerLoop),
// OnDestroy when it goes. An exception in a message is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

        // All MonoBehaviours that have woken, in the order they woke.
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            var seen = new HashSet<int>();
            for (var t = type; t is object && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && seen.Add(m.GetParameters().Length))
                        list.Add(m);
            return s_Methods[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a message: with a value, the form taking one parameter, else the one taking none.
        /// Answers whether it was called; a returned IEnumerator is handed back in result, not started.</summary>
        internal static bool Invoke(MonoBehaviour mb, string name, object value, out object result)
        {
            result = null;
            var methods = Methods(mb.GetType(), name);
            var m = (value is null ? null : methods.FirstOrDefault(x => x.GetParameters().Length == 1))
                    ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m is null) return false;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            return true;
        }

        /// <summary>Calls a message if the script has it; a coroutine it returns is started.</summary>
        /// <summary>Sends the message to every live script, as the engine does for the application's own events.</summary>
        internal static void CallAll(string name, object value = null)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed) Call(mb, name, value);
        }

        internal static bool Call(MonoBehaviour mb, string name, object value = null)
        {
            if (!Invoke(mb, name, value, out var result)) return false;
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy && !mb.m_Destroyed)
                PlayerLoop.StartCoroutine(mb, routine, null);
            return true;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Activate(mb);
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awake)
            {
                mb.m_Awake = true;
                s_Behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnabled) return;
            mb.m_OnEnabled = true;
            Call(mb, "OnEnable");
            if (!mb.m_Started) PlayerLoop.PendStart(mb);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnabled) return;
            mb.m_OnEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject is null || !b.gameObject.activeInHierarchy || !mb.m_Awake) return;
            if (b.enabled) Enable(mb);
            else Disable(mb);
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject root) =>
            GameObject.Hierarchy(root).Select(go => (go, go.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject go, bool was)> before)
        {
            if (before.Count == 0 || before[0].go.m_IsAsset) return;
            foreach (var (go, was) in before)
            {
                if (go.m_Destroyed || was == go.activeInHierarchy) continue;
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_Destroyed) continue;
                    if (was)
                    {
                        Disable(mb);
                        PlayerLoop.StopCoroutines(mb, c => true);
                    }
                    else Activate(mb);
                }
            }
        }

        internal static void DestroyGameObject(GameObject root)
        {
            var all = GameObject.Hierarchy(root).ToList();
            foreach (var go in all)
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    Disable(mb);
            foreach (var go in all)
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awake && !mb.m_Destroyed) Call(mb, "OnDestroy");
            foreach (var go in all)
            {
                foreach (var c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                go.m_Destroyed = true;
                GameObject.s_SceneObjects.Remove(go);
            }
            root.transform.parent?.m_Children.Remove(root.transform);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awake) Call(mb, "OnDestroy");
                Forget(mb);
            }
            c.m_Destroyed = true;
            c.gameObject?.m_Components.Remove(c);
        }

        private static void Forget(MonoBehaviour mb)
        {
            mb.m_Destroyed = true;
            PlayerLoop.StopCoroutines(mb, c => true);
            PlayerLoop.CancelInvokes(mb, null);
            s_Behaviours.Remove(mb);
        }
    }
}
