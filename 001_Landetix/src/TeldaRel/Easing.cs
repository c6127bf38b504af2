using System;

namespace TeldaRel
{
    /// <summary> A value eased from start to end; ratio runs from 0 to 1. </summary>
    public delegate float EasingDelegate(float start, float end, float ratio);

    /// <summary> The easing curves. </summary>
    public enum EasingType
    {
        EaseOutCubic,
        EaseOutCirc,
    }

    public static class EasingTypeExtension
    {
        /// <summary> The curve of the type. </summary>
        public static EasingDelegate GetFunction(this EasingType type)
        {
            switch (type)
            {
                case EasingType.EaseOutCirc:
                    return (start, end, ratio) => start + (end - start) * (float)Math.Sqrt(1 - (ratio - 1) * (ratio - 1));
                default:
                    return (start, end, ratio) => start + (end - start) * (1 + (ratio - 1) * (ratio - 1) * (ratio - 1));
            }
        }
    }
}
