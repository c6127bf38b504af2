// Stand-in for the game engine (UnityEngine): the engine's main loop, which a host program drives
// by calling Step() once a frame. Each frame, in the engine's order: time advances, a pending
// scene load finishes, FixedUpdate (and WaitForFixedUpdate), Start of new scripts, Update, Invoke,
// coroutines waiting on null / WaitForSeconds / another coroutine / an AsyncOperation, LateUpdate,
// WaitForEndOfFrame, then the objects given to Destroy go.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private const double Epsilon = 1e-5;

        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
        }

        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();
        private static bool s_InEndOfFrame;
        private static int s_FixedStep;

        /// <summary>The length of a frame that Step() without an argument advances time by, where the game sets no targetFrameRate.</summary>
        public static float FrameDeltaTime { get; set; } = 1f / 30f;

        /// <summary>True when no coroutine, Invoke, Start, Destroy or scene load is waiting to run.</summary>
        public static bool IsIdle =>
            s_Coroutines.Count == 0 && s_Invokes.Count == 0 && s_PendingStart.Count == 0 && s_Destroys.Count == 0 && !Application.HasPendingLoad;

        /// <summary>True once the game has called Application.Quit(); the host stops stepping frames then.</summary>
        public static bool QuitRequested => Application.isQuitting;

        /// <summary>Sends OnApplicationPause(paused) to every live script, as the engine does when the app goes to the
        /// background (true) or comes back (false).</summary>
        public static void Pause(bool paused) => Lifecycle.CallAll("OnApplicationPause", paused);

        /// <summary>Runs one frame, as long as Application.targetFrameRate asks for, else FrameDeltaTime.</summary>
        public static void Step() => Step(Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : FrameDeltaTime);

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Application.FinishPendingLoads();

            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + Epsilon)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                s_FixedStep++;
                ForEachRunning("FixedUpdate");
                Resume(c => c.m_Wait == Coroutine.Wait.FixedUpdate && c.m_Frame < s_FixedStep);
                Time.s_InFixedStep = false;
            }

            RunStarts();
            ForEachRunning("Update");
            RunInvokes();
            Resume(c =>
                (c.m_Wait == Coroutine.Wait.NextFrame && c.m_Frame < Time.frameCount) ||
                (c.m_Wait == Coroutine.Wait.Seconds && c.m_Frame < Time.frameCount && Time.s_Time + Epsilon >= c.m_Until) ||
                (c.m_Wait == Coroutine.Wait.Async && c.m_Operation.isDone));
            RunStarts();
            ForEachRunning("LateUpdate");

            s_InEndOfFrame = true;
            Resume(c => c.m_Wait == Coroutine.Wait.EndOfFrame && c.m_Frame <= Time.frameCount);
            s_InEndOfFrame = false;

            foreach (var d in s_Destroys.ToArray())
            {
                if (d.due > Time.s_Time + Epsilon) continue;
                s_Destroys.Remove(d);
                if (d.obj) d.obj.DestroyNow();
            }
        }

        /// <summary>Steps frames until the loop is idle or maxFrames have run; answers the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !IsIdle)
            {
                Step();
                frames++;
            }
            return frames;
        }

        /// <summary>Destroys every scene object and sets time back to zero, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.Roots()) go.DestroyNow();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_FixedStep = 0;
            Time.Reset();
            Application.Reset();
        }

        private static void ForEachRunning(string message)
        {
            foreach (var mb in Lifecycle.s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Lifecycle.Call(mb, message);
        }

        internal static void PendStart(MonoBehaviour mb)
        {
            if (!s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 8 && s_PendingStart.Count > 0; pass++)
            {
                var pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var mb in pending)
                {
                    if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Lifecycle.Call(mb, "Start");
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!s_Destroys.Any(d => ReferenceEquals(d.obj, obj))) s_Destroys.Add((obj, Time.s_Time + Math.Max(0f, t)));
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && due(co)) Advance(co);
        }

        private static void Advance(Coroutine co)
        {
            co.m_Wait = Coroutine.Wait.Running;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.m_Owner);
                more = false;
            }
            if (co.m_Done) return;
            if (!more)
            {
                Finish(co);
                return;
            }
            Await(co, co.m_Routine.Current);
        }

        private static void Await(Coroutine co, object value)
        {
            co.m_Frame = Time.frameCount;
            switch (value)
            {
                case WaitForSeconds w:
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_Until = Time.s_Time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    co.m_Frame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                    break;
                case WaitForFixedUpdate _:
                    co.m_Wait = Coroutine.Wait.FixedUpdate;
                    co.m_Frame = s_FixedStep;
                    break;
                case Coroutine other when !other.m_Done:
                    co.m_Wait = Coroutine.Wait.Coroutine;
                    other.m_Waiters.Add(co);
                    break;
                case AsyncOperation op when !op.isDone:
                    co.m_Wait = Coroutine.Wait.Async;
                    co.m_Operation = op;
                    break;
                case IEnumerator nested:
                    var child = StartCoroutine(co.m_Owner, nested, null);
                    co.m_Child = child;
                    if (child.m_Done) co.m_Wait = Coroutine.Wait.NextFrame;
                    else Await(co, child);
                    break;
                default:
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            foreach (var waiter in co.m_Waiters.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == Coroutine.Wait.Coroutine) Advance(waiter);
            co.m_Waiters.Clear();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && which(co)) Stop(co);
        }

        private static void Stop(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            if (co.m_Child is object && co.m_Child.m_Waiters.Contains(co)) Stop(co.m_Child);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            s_Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.s_Time + time, Rate = rate });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method is null || i.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Any(i => ReferenceEquals(i.Owner, owner) && (method is null || i.Method == method));

        private static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.Due > Time.s_Time + Epsilon || !s_Invokes.Contains(i)) continue;
                if (i.Rate > 0f) i.Due += i.Rate;
                else s_Invokes.Remove(i);
                if (i.Owner.m_Destroyed) continue;
                if (!Lifecycle.Call(i.Owner, i.Method))
                    Debug.LogError($"Trying to Invoke method: {i.Owner.GetType().Name}.{i.Method} couldn't be called.");
            }
        }
    }
}
