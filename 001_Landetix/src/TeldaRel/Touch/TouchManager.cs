/*
 * Reads the engine's touches at most once per frame, the first time Touches is asked for in that
 * frame, and caches them in current so every sensor sees the same list. The fingers dictionary
 * carries each finger's start point and start time from its Began frame into later frames. An
 * entry is dropped as soon as its finger ends or is cancelled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary>
    /// The fingers on the screen, read once a frame from the engine's input and followed by finger
    /// id from the frame they go down. The sensors read them here; IsEnabled off silences them all.
    /// </summary>
    public static class TouchManager
    {
        public static bool IsEnabled = true;

        private static readonly Dictionary<int, TouchInformation> fingers = new Dictionary<int, TouchInformation>();

        private static readonly List<TouchInformation> current = new List<TouchInformation>();

        private static int readFrame = -1;

        /// <summary> This frame's touches. </summary>
        public static List<TouchInformation> Touches
        {
            get
            {
                // Comparing with Time.frameCount makes every later read in the same frame return
                // the cached list. The list is the same instance every frame, so its contents
                // change when the next frame is read.
                if (readFrame != UnityEngine.Time.frameCount)
                {
                    readFrame = UnityEngine.Time.frameCount;
                    Read();
                }
                return current;
            }
        }

        private static void Read()
        {
            current.Clear();
            foreach (UnityEngine.Touch touch in Input.touches)
            {
                TouchInformation information;
                // A finger with no entry, such as one already down before the first read, has its
                // start taken from this frame, as if it had just begun.
                if (touch.phase == TouchPhase.Began || !fingers.TryGetValue(touch.fingerId, out information))
                {
                    information = new TouchInformation
                    {
                        FingerId = touch.fingerId,
                        BeganScreenPoint = touch.position,
                        BeganTime = UnityEngine.Time.time,
                    };
                    fingers[touch.fingerId] = information;
                }
                // A new object is built each frame rather than updating the stored one, so a
                // TouchInformation handed out earlier keeps its old values. Moved and Stationary
                // both map to Phase.
                information = new TouchInformation
                {
                    FingerId = touch.fingerId,
                    BeganScreenPoint = information.BeganScreenPoint,
                    BeganTime = information.BeganTime,
                    ScreenPoint = touch.position,
                    Time = UnityEngine.Time.time,
                    TouchStatus = touch.phase == TouchPhase.Began ? TouchStatus.Began
                        : touch.phase == TouchPhase.Ended ? TouchStatus.Ended
                        : touch.phase == TouchPhase.Canceled ? TouchStatus.Cancel
                        : TouchStatus.Phase,
                };
                // Ended and cancelled fingers are forgotten, so a reused finger id starts fresh.
                if (information.TouchStatus == TouchStatus.Ended || information.TouchStatus == TouchStatus.Cancel)
                {
                    fingers.Remove(touch.fingerId);
                }
                else
                {
                    fingers[touch.fingerId] = information;
                }
                current.Add(information);
            }
        }
    }
}
