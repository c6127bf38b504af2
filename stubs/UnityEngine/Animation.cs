// Stand-in for the game engine (UnityEngine): the legacy animation component, its states and clips.
// Nothing is posed here: each state keeps its play time, which runs with the game clock (Time.time)
// while the state is playing, and a state that does not loop stops when its clip's length is reached.
// A clip's events are sent to the GameObject's scripts as the play time passes them, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set { m_Events.Clear(); m_Events.AddRange(value); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        // Curves pose objects, which nothing does here.
    }

    // A reference the engine tracks; it tests true while it is set.
    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) => exists is object;
    }

    public sealed class AnimationState : TrackedReference
    {
        float m_Time, m_Anchor, m_Speed = 1f;
        bool m_Enabled;
        WrapMode m_WrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            animation = owner;
            this.clip = clip;
            this.name = name;
            m_WrapMode = clip.wrapMode;
        }

        internal Animation animation { get; }
        public AnimationClip clip { get; }
        public string name { get; set; }
        public int layer { get; set; }
        public float weight { get; set; }
        public float length => clip.length;

        public WrapMode wrapMode
        {
            get => m_WrapMode;
            set => m_WrapMode = value;
        }

        WrapMode EffectiveWrap => m_WrapMode != WrapMode.Default ? m_WrapMode : animation.wrapMode;

        float Elapsed => m_Enabled ? m_Time + (Time.time - m_Anchor) * m_Speed : m_Time;

        // Bumped whenever the state is started or its time set, so a run of its events knows it is over.
        internal int m_Generation;
        internal int m_DrivenGeneration = -1;
        internal bool Running => m_Enabled;
        internal bool m_Ended;
        internal float RawTime => Elapsed;
        internal bool Loops => EffectiveWrap == WrapMode.Loop || EffectiveWrap == WrapMode.PingPong;

        // Stops a state that does not loop once it has run past its end, as the engine does on its next frame.
        bool Expire()
        {
            if (!m_Enabled || Loops || EffectiveWrap == WrapMode.ClampForever) return false;
            float t = Elapsed;
            if (m_Speed >= 0f ? t < length : t > 0f) return false;
            m_Enabled = false;
            m_Time = 0f;
            m_Ended = true;
            return true;
        }

        public bool enabled
        {
            get { Expire(); return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Time = Elapsed;
                m_Anchor = Time.time;
                m_Enabled = value;
                m_Generation++;
                m_Ended = false;
            }
        }

        public float time
        {
            get
            {
                Expire();
                float t = Elapsed;
                if (EffectiveWrap == WrapMode.ClampForever && length > 0f) t = Mathf.Clamp(t, 0f, length);
                return t;
            }
            set { m_Time = value; m_Anchor = Time.time; m_Generation++; m_Ended = false; }
        }

        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set => time = value * length;
        }

        public float speed
        {
            get => m_Speed;
            set { m_Time = Elapsed; m_Anchor = Time.time; m_Speed = value; }
        }

        public float normalizedSpeed
        {
            get => length > 0f ? speed / length : 0f;
            set => speed = value * length;
        }

        internal bool IsPlaying => enabled;

    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;

        public AnimationClip clip
        {
            get => m_Clip;
            set { m_Clip = value; if (value != null && !m_States.Any(s => s.name == value.name)) AddClip(value, value.name); }
        }

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // The game's clips are art, which is not part of the source: a clip asked for by name that this
        // component does not hold yet is taken as a blank one (no length) of that name.
        public AnimationState this[string name]
        {
            get
            {
                var state = m_States.FirstOrDefault(s => s.name == name);
                if (state == null && !string.IsNullOrEmpty(name))
                    m_States.Add(state = new AnimationState(this, new AnimationClip { name = name }, name));
                return state;
            }
        }

        public bool isPlaying => m_States.Any(s => s.enabled);

        public bool IsPlaying(string name) => m_States.Any(s => s.name == name && s.enabled);


        public AnimationClip GetClip(string name) => this[name]?.clip;

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }

        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            AddClip(clip, newName);
        }

        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);

        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.clip == clip);

        public bool Play() => Play(PlayMode.StopSameLayer);

        public bool Play(PlayMode mode) => m_Clip != null && Play(m_Clip.name, mode);

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        // Starts the state (from its start if it was stopped) and stops the others of its layer, or all.
        public bool Play(string animation, PlayMode mode)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var other in m_States)
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer)) Stop(other);
            if (!state.enabled) state.time = state.speed < 0f ? state.length : 0f;
            state.weight = 1f;
            state.enabled = true;
            DriveEvents(state);
            return true;
        }

        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);

        public void Blend(string animation) => Blend(animation, 1f);
        public void Blend(string animation, float targetWeight) => Blend(animation, targetWeight, 0.3f);

        // Plays the state beside the others, at the given weight.
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var state = this[animation];
            if (state == null) return;
            state.weight = targetWeight;
            if (!state.enabled) { state.time = 0f; state.enabled = true; }
            DriveEvents(state);
        }

        // Sends the clip's events to this GameObject's scripts as the state's time passes them, each
        // frame of the game loop, until the state stops or is started over.
        void DriveEvents(AnimationState state)
        {
            if (state.clip.events.Length == 0 || state.m_DrivenGeneration == state.m_Generation) return;
            state.m_DrivenGeneration = state.m_Generation;
            PlayerLoop.StartCoroutine(null, EventsOf(state, state.m_Generation), null);
        }

        IEnumerator EventsOf(AnimationState state, int generation)
        {
            float from = state.RawTime;
            while (true)
            {
                yield return null;
                if (!this || state.m_Generation != generation || !state.Running && !state.m_Ended) yield break;
                if (!isActiveAndEnabled && state.Running) { from = state.RawTime; continue; }
                float length = state.length, to = state.Running ? state.RawTime : length;
                bool ended = !state.Loops && to >= length;
                if (ended) to = length;
                foreach (var (evt, at) in Passed(state.clip.events, from, to, length, state.Loops, ended))
                {
                    evt.animationState = state;
                    gameObject.SendMessage(evt.functionName, null, SendMessageOptions.RequireReceiver);
                    if (!this || state.m_Generation != generation) yield break;
                }
                from = to;
                if (ended) yield break;
            }
        }

        // The events whose time lies in [from, to) (to included at the clip's end), cycle by cycle for a looping clip.
        static IEnumerable<(AnimationEvent, float)> Passed(AnimationEvent[] events, float from, float to, float length, bool loops, bool ended)
        {
            if (to < from) yield break;
            if (!loops || length <= 0f)
            {
                foreach (var e in events)
                    if (e.time >= from && (e.time < to || ended && e.time <= to)) yield return (e, e.time);
                yield break;
            }
            for (float cycle = Mathf.Floor(from / length) * length; cycle < to; cycle += length)
                foreach (var e in events)
                {
                    float at = cycle + e.time;
                    if (at >= from && at < to) yield return (e, at);
                }
        }

        public void Stop() { foreach (var s in m_States) Stop(s); }

        public void Stop(string name)
        {
            var state = this[name];
            if (state != null) Stop(state);
        }

        static void Stop(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
        }

        public void Rewind() { foreach (var s in m_States) s.time = 0f; }

        public void Rewind(string name)
        {
            var state = this[name];
            if (state != null) state.time = 0f;
        }

        // Posing the objects at the states' times: nothing is posed here.
        public void Sample() { }

        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();
    }
}
