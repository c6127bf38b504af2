// Stand-in for the UI toolkit plug-in (NGUI): a callback held in a list, run by Execute.
// It holds either a delegate or a target and method name that it calls by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;

        /// <summary>
        /// In this stub value is always obj, while in NGUI a Parameter can also name a field or
        /// property of obj, and value then reads that member.
        /// </summary>
        public object value => obj;
    }

    public bool oneShot;

    private Callback mCallback;
    private MonoBehaviour mTarget;
    private string mMethodName;
    private Parameter[] mParameters;

    public EventDelegate() { }

    public EventDelegate(Callback call) { Set(call); }

    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    /// <summary>The arguments of a method called by name, one for each of its parameters.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
            {
                MethodInfo m = FindMethod();
                if (m != null)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    mParameters = new Parameter[ps.Length];
                    for (int i = 0; i < ps.Length; ++i) mParameters[i] = new Parameter();
                }
            }
            return mParameters;
        }
    }

    private bool isValid => mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName));

    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = call?.Target as MonoBehaviour;
        mMethodName = call?.Method.Name;
        mParameters = null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
        mParameters = null;
    }

    private MethodInfo FindMethod()
    {
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == mMethodName) return m;
        }
        return null;
    }

    /// <summary>Calls the delegate, or the named method with the parameters' values.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo method = FindMethod();
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        Parameter[] ps = parameters;
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; ++i) args[i] = ps[i].value;
        method.Invoke(method.IsStatic ? null : mTarget, args);
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb) return cb.Equals(mCallback) || (cb.Target == (object)mTarget && cb.Method.Name == mMethodName);
        if (obj is EventDelegate del)
        {
            if (mCallback != null || del.mCallback != null) return Equals(mCallback, del.mCallback);
            return mTarget == del.mTarget && mMethodName == del.mMethodName;
        }
        return false;
    }

    /// <summary>
    /// In this stub the hash depends on the delegate or method name, while NGUI returns one fixed
    /// hash for every EventDelegate.
    /// </summary>
    public override int GetHashCode() => mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? string.Empty).GetHashCode();

    public override string ToString()
    {
        if (mTarget != null) return mTarget.GetType() + "/" + mMethodName;
        return mCallback != null ? mCallback.Method.Name : null;
    }

    /// <summary>Runs every delegate of the list; a one-shot delegate is removed once it has run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

    /// <summary>
    /// With a null list this stub returns null silently, while NGUI also logs a warning.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev.oneShot);

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null) return;
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(ev)) return;
        EventDelegate copy = new EventDelegate { mCallback = ev.mCallback, mTarget = ev.mTarget, mMethodName = ev.mMethodName, mParameters = ev.mParameters, oneShot = oneShot };
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(ev))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
