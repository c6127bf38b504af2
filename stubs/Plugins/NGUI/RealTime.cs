// Stand-in for the UI toolkit plug-in (NGUI): time that ignores the engine's time scale.
using UnityEngine;

public static class RealTime
{
    private static int mFrame = -1;
    private static float mLast;
    private static float mDelta;

    public static float time => Time.realtimeSinceStartup;

    /// <summary>The unscaled length of this frame: the frame's delta undone of the time scale, or,
    /// while time stands still, the real time since the last frame.</summary>
    public static float deltaTime
    {
        get
        {
            if (Time.timeScale > 0f) return Time.deltaTime / Time.timeScale;
            if (Time.frameCount != mFrame)
            {
                float now = Time.realtimeSinceStartup;
                mDelta = mFrame < 0 ? 0f : Mathf.Max(0f, now - mLast);
                mLast = now;
                mFrame = Time.frameCount;
            }
            return mDelta;
        }
    }
}
