/*
 * Follows one drag per sensor. Each frame Update reads TouchManager.Touches and takes the first
 * touch that begins inside RegionDetection; from then on it looks only at that finger id. The
 * dragging field is the only state: it is null when idle, and otherwise holds the latest
 * TouchInformation of the followed finger. The start, moving and end events all go through Raise
 * with a validity flag, and a second finger that touches down in the region during a drag is
 * ignored.
 */
using Landetix;
using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary> A sensor that reports drags that start in its region. </summary>
    public interface IDisplacementSensor
    {
        RegionDetection RegionDetection { get; }

        bool IsEnabled { get; set; }

        event NotifyEventHandler<DisplacementInformation> DisplacementMoveStarted;

        event NotifyEventHandler<DisplacementInformation> DisplacementMoving;

        event NotifyEventHandler<DisplacementInformation> DisplacementMoveEnded;
    }

    /// <summary>
    /// Follows a finger that goes down in its region until it lifts. Switching the sensor off under
    /// a drag ends it at once, as not valid; so does a cancelled touch.
    /// </summary>
    public class DisplacementSensor : MonoBehaviour, IDisplacementSensor
    {
        public event NotifyEventHandler<DisplacementInformation> DisplacementMoveStarted;

        public event NotifyEventHandler<DisplacementInformation> DisplacementMoving;

        public event NotifyEventHandler<DisplacementInformation> DisplacementMoveEnded;

        private readonly RegionDetection regionDetection = new RegionDetection();

        /// <summary>
        /// Replaced every frame of the drag, so IsEnabled can report the finger's last known touch
        /// when it cuts the drag short.
        /// </summary>
        private TouchInformation dragging;

        private bool isEnabled = true;

        public RegionDetection RegionDetection
        {
            get { return this.regionDetection; }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.isEnabled = value;
                // dragging is cleared before the event is raised, so a handler that reads the
                // sensor finds it idle.
                if (!value && this.dragging != null)
                {
                    TouchInformation last = this.dragging;
                    this.dragging = null;
                    this.Raise(this.DisplacementMoveEnded, last, false);
                }
            }
        }

        private void Update()
        {
            // Both this sensor's flag and the global TouchManager flag must be on. Returning early
            // leaves dragging as it is, so a drag outlasts frames in which TouchManager is off.
            if (!this.isEnabled || !TouchManager.IsEnabled)
            {
                return;
            }
            foreach (TouchInformation touch in TouchManager.Touches)
            {
                if (this.dragging == null)
                {
                    // Only a Began touch can start a drag, so a finger that slides into the region
                    // from outside never does.
                    if (touch.TouchStatus == TouchStatus.Began && this.regionDetection.Contains(touch.ScreenPoint))
                    {
                        this.dragging = touch;
                        this.Raise(this.DisplacementMoveStarted, touch, true);
                    }
                    continue;
                }
                // While a drag is followed, every other finger is skipped.
                if (touch.FingerId != this.dragging.FingerId)
                {
                    continue;
                }
                if (touch.TouchStatus == TouchStatus.Ended || touch.TouchStatus == TouchStatus.Cancel)
                {
                    this.dragging = null;
                    // A lift counts as valid and a cancelled touch as not valid. Either way
                    // dragging is cleared first, so a later Began touch in the same loop can start
                    // a new drag.
                    this.Raise(this.DisplacementMoveEnded, touch, touch.TouchStatus == TouchStatus.Ended);
                }
                else
                {
                    this.dragging = touch;
                    this.Raise(this.DisplacementMoving, touch, true);
                }
            }
        }

        private void Raise(NotifyEventHandler<DisplacementInformation> handler, TouchInformation touch, bool isValid)
        {
            if (handler != null)
            {
                // A new DisplacementInformation is built for each event, and nothing is raised
                // when no handler is subscribed.
                handler(this, new NotifyEventArgs<DisplacementInformation>(new DisplacementInformation(touch, isValid)));
            }
        }
    }
}
