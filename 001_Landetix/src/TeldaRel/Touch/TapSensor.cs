using Landetix;
using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary> A sensor that reports taps in its region. </summary>
    public interface ITapSensor
    {
        RegionDetection RegionDetection { get; }

        event NotifyEventHandler<TouchInformation> Tap;
    }

    /// <summary>
    /// Follows the first finger that goes down in its region (it "captures" it): TapStarted and
    /// PointerMoveStarted when it goes down, PointerMoving while it stays, PointerMoveEnded when it
    /// lifts or is cancelled, and Tap when it lifts still over the region. ReleaseCapture lets the
    /// finger go without an end.
    /// </summary>
    public class TapSensor : MonoBehaviour, ITapSensor
    {
        public event NotifyEventHandler<TouchInformation> TapStarted;

        public event NotifyEventHandler<TouchInformation> Tap;

        public event NotifyEventHandler<TouchInformation> PointerMoveStarted;

        public event NotifyEventHandler<TouchInformation> PointerMoving;

        public event NotifyEventHandler<TouchInformation> PointerMoveEnded;

        private readonly RegionDetection regionDetection = new RegionDetection();

        private int? capturedFinger;

        public RegionDetection RegionDetection
        {
            get { return this.regionDetection; }
        }

        public bool IsEnabled { get; set; } = true;

        public void ReleaseCapture()
        {
            this.capturedFinger = null;
        }

        /// <summary> Whether a finger may be captured now, with count fingers on the screen. </summary>
        protected virtual bool CanCapture(int count)
        {
            return true;
        }

        protected virtual void Update()
        {
            if (!this.IsEnabled || !TouchManager.IsEnabled)
            {
                this.capturedFinger = null;
                return;
            }
            var touches = TouchManager.Touches;
            foreach (TouchInformation touch in touches)
            {
                if (this.capturedFinger == null)
                {
                    if (touch.TouchStatus == TouchStatus.Began && this.CanCapture(touches.Count) && this.regionDetection.Contains(touch.ScreenPoint))
                    {
                        this.capturedFinger = touch.FingerId;
                        Raise(this.TapStarted, touch);
                        Raise(this.PointerMoveStarted, touch);
                    }
                    continue;
                }
                if (touch.FingerId != this.capturedFinger.Value)
                {
                    continue;
                }
                if (touch.TouchStatus == TouchStatus.Ended || touch.TouchStatus == TouchStatus.Cancel)
                {
                    this.capturedFinger = null;
                    Raise(this.PointerMoveEnded, touch);
                    if (touch.TouchStatus == TouchStatus.Ended && this.regionDetection.Contains(touch.ScreenPoint))
                    {
                        Raise(this.Tap, touch);
                    }
                }
                else
                {
                    Raise(this.PointerMoving, touch);
                }
            }
        }

        private void Raise(NotifyEventHandler<TouchInformation> handler, TouchInformation touch)
        {
            if (handler != null)
            {
                handler(this, new NotifyEventArgs<TouchInformation>(touch));
            }
        }
    }

    /// <summary> A tap sensor that captures a finger only while it is alone on the screen. </summary>
    public class OneFingerPointerSensor : TapSensor
    {
        protected override bool CanCapture(int count)
        {
            return count == 1;
        }
    }
}
