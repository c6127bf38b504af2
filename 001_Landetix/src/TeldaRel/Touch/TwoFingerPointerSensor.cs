/*
 * Update tracks one pinch with isPinching and the two finger ids, reading TouchManager.Touches
 * each frame. A pinch starts only when exactly two touches are present and both are down. While it
 * lasts, the fingers are found by id, so a third finger does not end it. It ends on the first
 * frame in which either finger is missing, lifted or cancelled.
 */
using Landetix;
using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary>
    /// Reports a pinch: TwoFingerMoveStarted when a second finger joins the first, TwoFingerMoving
    /// while both stay, TwoFingerMoveEnded when either lifts (its status tells which).
    /// </summary>
    public class TwoFingerPointerSensor : MonoBehaviour
    {
        public event NotifyEventHandler<TwoFingerPointerInformation> TwoFingerMoveStarted;

        public event NotifyEventHandler<TwoFingerPointerInformation> TwoFingerMoving;

        public event NotifyEventHandler<TwoFingerPointerInformation> TwoFingerMoveEnded;

        public bool IsEnabled { get; set; } = true;

        private bool isPinching;

        private int finger1;

        private int finger2;

        private void Update()
        {
            if (!this.IsEnabled || !TouchManager.IsEnabled)
            {
                // Switching off clears isPinching without raising TwoFingerMoveEnded, so listeners
                // get no end event in that case.
                this.isPinching = false;
                return;
            }
            var touches = TouchManager.Touches;
            if (!this.isPinching)
            {
                // With three fingers down no pinch starts, even if two of them have just begun.
                if (touches.Count == 2 && IsDown(touches[0]) && IsDown(touches[1]))
                {
                    this.isPinching = true;
                    this.finger1 = touches[0].FingerId;
                    this.finger2 = touches[1].FingerId;
                    this.Raise(this.TwoFingerMoveStarted, touches[0], touches[1]);
                }
                return;
            }

            TouchInformation touch1 = touches.Find(t => t.FingerId == this.finger1);
            TouchInformation touch2 = touches.Find(t => t.FingerId == this.finger2);
            if (touch1 == null || touch2 == null || !IsDown(touch1) || !IsDown(touch2))
            {
                this.isPinching = false;
                // A finger absent from this frame is replaced by Lifted's record. For example, if
                // finger1 is gone and finger2 is Ended, the event carries a cancelled finger1 at
                // finger2's point and finger2 as reported.
                this.Raise(this.TwoFingerMoveEnded, touch1 ?? Lifted(touch2, this.finger1), touch2 ?? Lifted(touch1, this.finger2));
                return;
            }
            this.Raise(this.TwoFingerMoving, touch1, touch2);
        }

        private static bool IsDown(TouchInformation touch)
        {
            // Began and Phase count as down; Ended and Cancel count as up.
            return touch.TouchStatus == TouchStatus.Began || touch.TouchStatus == TouchStatus.Phase;
        }

        /// <summary> A finger that is gone without a report: taken as cancelled where the other one is. </summary>
        private static TouchInformation Lifted(TouchInformation other, int fingerId)
        {
            // When neither finger is present, both records fall back to Vector2.zero as their
            // point.
            return new TouchInformation
            {
                FingerId = fingerId,
                ScreenPoint = other != null ? other.ScreenPoint : Vector2.zero,
                TouchStatus = TouchStatus.Cancel,
            };
        }

        private void Raise(NotifyEventHandler<TwoFingerPointerInformation> handler, TouchInformation touch1, TouchInformation touch2)
        {
            if (handler != null)
            {
                handler(this, new NotifyEventArgs<TwoFingerPointerInformation>(new TwoFingerPointerInformation(touch1, touch2)));
            }
        }
    }
}
