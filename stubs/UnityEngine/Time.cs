// Stand-in for the game engine (UnityEngine): the frame clock. Game time advances by the frames
// that PlayerLoop.Step() runs (scaled by timeScale); realtimeSinceStartup is the wall clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static double s_Time, s_FixedTime;
        internal static bool s_InFixedStep;
        private static float s_DeltaTime;

        public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);

        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            // The engine clamps a long frame to a third of a second (its maximumDeltaTime).
            s_DeltaTime = Math.Min(Math.Max(unscaledDelta, 0f), 1f / 3f) * timeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_FixedTime = 0;
            s_DeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
