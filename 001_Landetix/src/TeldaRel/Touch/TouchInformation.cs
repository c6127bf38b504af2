using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary> Where a finger's touch stands. TouchEnded and TouchCanceled are other names of Ended and Cancel. </summary>
    public enum TouchStatus
    {
        Began,
        /// <summary> Down, moving or still. </summary>
        Phase,
        Ended,
        Cancel,
        TouchEnded = Ended,
        TouchCanceled = Cancel,
    }

    /// <summary>
    /// One finger's touch in a frame: where it is, where and when it went down, and where it stands.
    /// </summary>
    public class TouchInformation
    {
        public int FingerId { get; internal set; }

        public Vector2 ScreenPoint { get; internal set; }

        public Vector2 BeganScreenPoint { get; internal set; }

        /// <summary> Game time (Time.time) of this frame's report. </summary>
        public float Time { get; internal set; }

        /// <summary> Game time when the finger went down. </summary>
        public float BeganTime { get; internal set; }

        public TouchStatus TouchStatus { get; internal set; }
    }

    /// <summary> The two fingers of a pinch. </summary>
    public class TwoFingerPointerInformation
    {
        public TwoFingerPointerInformation(TouchInformation touchInformation1, TouchInformation touchInformation2)
        {
            this.TouchInformation1 = touchInformation1;
            this.TouchInformation2 = touchInformation2;
        }

        public TouchInformation TouchInformation1 { get; private set; }

        public TouchInformation TouchInformation2 { get; private set; }
    }

    /// <summary>
    /// A drag as a displacement sensor reports it: the touch, and whether it still counts (it was
    /// not cancelled, and the sensor was not switched off under it).
    /// </summary>
    public class DisplacementInformation
    {
        public DisplacementInformation(TouchInformation touchInformation, bool isValid)
        {
            this.TouchInformation = touchInformation;
            this.IsValid = isValid;
        }

        public TouchInformation TouchInformation { get; private set; }

        public bool IsValid { get; private set; }
    }
}
