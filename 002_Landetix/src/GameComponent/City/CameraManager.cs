/*
 * Pans and zooms an orthographic camera from touch input, keeping its centre inside
 * availableMoveRect so the view stays within the drawable area. Zoom is a scale factor on the
 * camera's base orthographic size; each scale change recomputes that rectangle, and every move and
 * every LateUpdate clamps the position to it. Initialize must run before input: it subscribes the
 * touch handlers, derives maxScale and animates in from full zoom-out. One-finger drags pan and
 * may end in a drift, a touch starting while the previous touch's 0.3 s wait runs becomes
 * drag-to-zoom, and pinches zoom and pan. Handlers share lastFingerPosition, the finger map, the
 * sample queue and three flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Touch;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class CameraManager : GameBehaviour
    {
        /// <summary>
        /// One drag sample for drift: the screen-space finger delta since the previous event and
        /// the frame time it took.
        /// </summary>
        private struct DeltaPositionTime
        {
            public Vector2 DeltaPosition;
            public float DeltaTime;

            public DeltaPositionTime(Vector2 deltaPosition, float deltaTime)
            {
                DeltaPosition = deltaPosition;
                DeltaTime = deltaTime;
            }
        }

        /// <summary>
        /// Scales multiply baseSize, and a smaller scale shows less of the area, so minScale is the
        /// closest zoom.
        /// </summary>
        private const float minScale = 0.7f;
        private const float defaultScale = 1.0f;
        private const float MaxValue = -5.0f;
        private const float MinValue = -40.0f;

        [SerializeField]
        private Camera targetCamera;

        [SerializeField]
        private OneFingerPointerSensor facilityTapSensor;

        [SerializeField]
        private int driftSampleMaxCount = 5;

        [SerializeField]
        private float driftSampleTime = 0.15f;

        [SerializeField]
        private float driftTime = 0.666f;

        [SerializeField]
        private float driftSensitivity = 5f;

        [SerializeField]
        private float driftMagnitude = 7f;

        /// <summary>
        /// Counts the upcoming one-finger releases that must not start a drift; a pinch sets it to
        /// 2 and each owned release counts it down.
        /// </summary>
        private int numDriftIgnoreTouches;
        /// <summary>
        /// Initial upper bound; Initialize replaces it with the scale whose view height equals the
        /// drawable height.
        /// </summary>
        private float maxScale = 1.25f;
        private float currentScale = defaultScale;

        /// <summary>
        /// Range the camera centre may take at the current scale; a zero width or height pins that
        /// axis to centerPos.
        /// </summary>
        private Rect availableMoveRect;
        private bool isZooming;

        /// <summary>
        /// Non-null while the 0.3 s wait after a touch start runs; a new touch starting during it
        /// enters drag-to-zoom.
        /// </summary>
        private IEnumerator waitDoubleTapDragEnumerator = null;
        private bool isDoubleTapZooming = false;
        private Vector2 startFingerPosition;
        /// <summary>
        /// startScale and startFingerPosition anchor drag-to-zoom, so the scale depends on the
        /// total drag distance rather than on per-event deltas.
        /// </summary>
        private float startScale;

        public Vector3 CameraPosition
        {
            get
            {
                return this.targetCamera.transform.position;
            }
        }

        public bool IsZooming
        {
            get
            {
                return this.isZooming;
            }
        }

        private TapSensor[] tapSensors;
        private TwoFingerPointerSensor twoFingerSensor;
        /// <summary>
        /// Maps each finger id to the first sensor that reported it; other sensors reporting the
        /// same finger drop their capture, and end events count only from the owner.
        /// </summary>
        private Dictionary<int, TapSensor> oneFingerSensorDict;
        private Vector2 lastFingerPosition;
        private float baseSize;
        private float drawableWidth;
        private float drawableHeight;
        private Vector3 centerPos;
        private float pinchLength;
        /// <summary>
        /// Holds at most driftSampleMaxCount recent samples, oldest first; cleared on every new
        /// touch.
        /// </summary>
        private Queue<DeltaPositionTime> fingerPositionsQueue;

        private bool isInitialized = false;

        private CityController cityController;

        public void Initialize(float drawableWidth, float drawableHeight, Vector3 centerPos, CityController cityController)
        {
            this.cityController = cityController;

            // Sensor subscription runs only the first time or after ClearTapSensorEvent reset the
            // flag; the drawable size and centre are replaced on every call.
            if (!this.isInitialized)
            {
                // Cached because CalcAvailableMoveRect multiplies it by the scale on every change.
                this.baseSize = targetCamera.GetComponent<CameraController>().BaseOrthoGraphicSize;
                this.InitializeTapSensor();
            }
                
            this.drawableWidth = drawableWidth;
            this.drawableHeight = drawableHeight;
            this.centerPos = centerPos;
            // Computed before any ChangeScale because CalcAvailableMoveRect clamps to it; e.g.
            // drawableHeight 40 and baseSize 10 give 2, an orthographic size of 20 and a view 40
            // units tall.
            this.maxScale = drawableHeight / (baseSize * 2.0f);
            this.ChangeScale(defaultScale);
            // Snapping to maxScale and then easing to defaultScale gives an opening zoom-in from
            // the widest view.
            this.ChangeScale(this.maxScale);
            this.ChangeScaleSmoothly(defaultScale, 1.3f);
            this.isInitialized = true;
        }

        public void Zoomout()
        {
            this.ChangeScaleSmoothly(this.maxScale, 1.3f);
        }

        private void InitializeTapSensor()
        {
            // EnableCameraOperation may call this after Initialize already did; the guard keeps
            // each handler subscribed once.
            if (this.isInitialized)
            {
                return;
            }

            if (this.tapSensors == null)
            {
                this.tapSensors = this.GetComponents<TapSensor>();
            }
            // The casts require every TapSensor on this object to be a OneFingerPointerSensor; any
            // other subclass throws InvalidCastException.
            foreach (TapSensor tapSensor in this.tapSensors)
            {
                ((OneFingerPointerSensor)tapSensor).PointerMoveStarted += OnPointerMoveStarted;
                ((OneFingerPointerSensor)tapSensor).PointerMoving += OnPointerMoving;
                ((OneFingerPointerSensor)tapSensor).PointerMoveEnded += OnPointerMoveEnded;
            }
            if (this.oneFingerSensorDict == null)
            {
                this.oneFingerSensorDict = new Dictionary<int, TapSensor>();
            }
            this.twoFingerSensor = this.GetComponent<TwoFingerPointerSensor>();
            this.twoFingerSensor.TwoFingerMoveStarted += HandleTwoFingerMoveStarted;
            this.twoFingerSensor.TwoFingerMoving += HandleTwoFingerMoving;
            this.twoFingerSensor.TwoFingerMoveEnded += HandleTwoFingerMoveEnded;
            if (this.fingerPositionsQueue == null)
            {
                // Capacity is only a hint; the handlers trim the queue to driftSampleMaxCount
                // themselves.
                this.fingerPositionsQueue = new Queue<DeltaPositionTime>(this.driftSampleMaxCount);
            }
            this.isDoubleTapZooming = false;
            this.isZooming = false;
            this.isInitialized = true;
        }

        /// <summary>
        /// Reverses InitializeTapSensor, drops finger ownership and drift samples, and clears
        /// isInitialized so the next EnableCameraOperation or Initialize subscribes again.
        /// </summary>
        private void ClearTapSensorEvent()
        {
            foreach (TapSensor tapSensor in this.tapSensors)
            {
                ((OneFingerPointerSensor)tapSensor).PointerMoveStarted -= this.OnPointerMoveStarted;
                ((OneFingerPointerSensor)tapSensor).PointerMoving -= this.OnPointerMoving;
                ((OneFingerPointerSensor)tapSensor).PointerMoveEnded -= this.OnPointerMoveEnded;
            }
            if (this.oneFingerSensorDict != null)
            {
                this.oneFingerSensorDict.Clear();
            }
            this.twoFingerSensor = this.GetComponent<TwoFingerPointerSensor>();
            this.twoFingerSensor.TwoFingerMoveStarted -= this.HandleTwoFingerMoveStarted;
            this.twoFingerSensor.TwoFingerMoving -= this.HandleTwoFingerMoving;
            this.twoFingerSensor.TwoFingerMoveEnded -= this.HandleTwoFingerMoveEnded;
            if (this.fingerPositionsQueue != null)
            {
                this.fingerPositionsQueue.Clear();
            }
            this.isInitialized = false;
        }

        public void EnableCameraOperation()
        {
            this.InitializeTapSensor();
            this.SetCameraOperationEnable(true);
        }

        public void DisableCameraOperation()
        {
            this.ClearTapSensorEvent();
            this.SetCameraOperationEnable(false);
        }

        /// <summary>
        /// Sensors are looked up lazily, so this works even before InitializeTapSensor filled the
        /// fields.
        /// </summary>
        private void SetCameraOperationEnable(bool isEnable)
        {
            if (this.tapSensors == null)
            {
                this.tapSensors = this.GetComponents<TapSensor>();
            }
            foreach (TapSensor tapSensor in this.tapSensors)
            {
                tapSensor.IsEnabled = isEnable;
            }

            if (this.twoFingerSensor == null)
            {
                this.twoFingerSensor = this.GetComponent<TwoFingerPointerSensor>();
            }
            this.twoFingerSensor.IsEnabled = isEnable;
        }

        /// <summary>
        /// Any scale above minScale goes to minScale, otherwise to maxScale; e.g. 1.0 goes to 0.7,
        /// and 0.7 goes back to maxScale.
        /// </summary>
        public void ToggleScale(float speedParam = 4)
        {
            Debug.Log(minScale + ", " + this.currentScale + ", " + this.maxScale);

            float scale = this.maxScale;

            if (this.currentScale > minScale)
            {
                scale = minScale;
            }

            ChangeScaleSmoothly(scale, speedParam);
        }

        /// <summary>
        /// Stops the earlier tween on this object first, so two scale animations never drive
        /// ChangeScale at once; each eased value passes through ChangeScale, so bounds and position
        /// follow along.
        /// </summary>
        private void ChangeScaleSmoothly(float targetScale, float speedParam = 4)
        {
            iTween.Stop(this.gameObject);
            iTween.ValueTo(this.gameObject, iTween.Hash("from", this.currentScale,
                                                        "to", targetScale,
                                                        "easetype", iTween.EaseType.easeOutCubic,
                                                        "onupdate", (Action<float>)((value) => {
                                                            this.ChangeScale(value);
                                                        }),
                                                        "speed", Math.Abs(targetScale - this.currentScale) * speedParam));
        }

        /// <summary>
        /// Every scale change must go through here: a wider view shrinks the rectangle, so the
        /// current position is clamped again at once.
        /// </summary>
        private void ChangeScale(float scale)
        {
            this.availableMoveRect = CalcAvailableMoveRect(scale);
            this.CameraPositionAdjustment();
        }

        private Rect CalcAvailableMoveRect(float cameraScale)
        {
            // Side effect: currentScale and the camera's orthographicSize are set here, after
            // clamping.
            this.currentScale = Mathf.Clamp(cameraScale, minScale, maxScale);
            this.targetCamera.orthographicSize = this.baseSize * this.currentScale;
            // The orthographic size is half the view height, so the visible world size follows
            // from it and the aspect.
            float screenWidth = this.targetCamera.orthographicSize * this.targetCamera.aspect * 2;
            float screenHeight = this.targetCamera.orthographicSize * 2;

            Rect result = new Rect();
            // Example: baseSize 10, scale 1 and aspect 1.5 give a 30 by 20 view; a drawable width
            // of 60 gives x = -15 and width 30, so the centre may move 15 either side of
            // centerPos.x.
            if (this.drawableWidth >= screenWidth)
            {
                result.x = (- this.drawableWidth + screenWidth) / 2.0f;
                result.width = Mathf.Max(0,this.drawableWidth - screenWidth);
            }
            else
            {
                // When the view is wider than the area, the range collapses to a point and the
                // camera stays on centerPos.x.
                result.x = 0;
                result.width = 0;
            }
            if (this.drawableHeight >= screenHeight)
            {
                result.y = (- this.drawableHeight + screenHeight) / 2.0f;
                result.height = Mathf.Max(0,this.drawableHeight - screenHeight);
            }
            else
            {
                result.y = 0;
                result.height = 0;
            }
            // The rectangle is built around the origin and then shifted to centerPos.
            result.x += this.centerPos.x;
            result.y += this.centerPos.y;
            return result;
        }

        private void OnPointerMoveStarted(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // A finger already owned by another sensor makes this sensor drop its capture, so only
            // one sensor handles each finger.
            if (!this.oneFingerSensorDict.ContainsKey(args.Notice.FingerId))
            {
                // 移動中は停止
                iTween.Stop(this.targetCamera.gameObject);

                this.oneFingerSensorDict.Add(args.Notice.FingerId, (TapSensor)sender);
                // Cleared so a later drift measures only this drag.
                this.fingerPositionsQueue.Clear();
                // During a pinch, new touches are registered but change neither the pan anchor nor
                // the double-tap state.
                if (this.IsZooming == false)
                {
                    this.lastFingerPosition = args.Notice.ScreenPoint;
                    startFingerPosition = args.Notice.ScreenPoint;
                    // A running wait means the previous touch started under 0.3 s ago, so this
                    // touch becomes drag-to-zoom from the current scale.
                    if (this.waitDoubleTapDragEnumerator != null)
                    {
                        StopCoroutine(this.waitDoubleTapDragEnumerator);
                        this.waitDoubleTapDragEnumerator = null;
                        isDoubleTapZooming = true;
                        startScale = currentScale;
                    }
                    else
                    {
                        this.waitDoubleTapDragEnumerator = this.WaitDoubleTapDrag(sender, args);
                        StartCoroutine(this.waitDoubleTapDragEnumerator);
                    }
                }
            }
            else
            {
                ((OneFingerPointerSensor)(TapSensor)sender).ReleaseCapture();
            }
        }

        private void OnPointerMoving(object sender, NotifyEventArgs<TouchInformation> args)
        {
            if (this.oneFingerSensorDict.ContainsKey(args.Notice.FingerId))
            {
                // Any real movement closes the facility popup buttons.
                if (args.Notice.ScreenPoint != this.lastFingerPosition)
                {
                    this.cityController.CloseFacilityPopupButtons(null);
                }

                if (this.IsZooming == false)
                {
                    if (isDoubleTapZooming)
                    {
                        // Dragging up lowers the scale and zooms in, dragging down raises it,
                        // three scale units per screen height; e.g. startScale 1 and a drag up by
                        // a tenth of the screen give 0.7.
                        float deltaScale = -3 * (args.Notice.ScreenPoint.y - startFingerPosition.y) / Screen.height;
                        this.ChangeScale(startScale + deltaScale);
                        this.lastFingerPosition = args.Notice.ScreenPoint;
                    }
                    else
                    {
                        // Trims to leave room for one more, so at most driftSampleMaxCount samples
                        // are kept.
                        while (this.fingerPositionsQueue.Count >= this.driftSampleMaxCount)
                        {
                            this.fingerPositionsQueue.Dequeue();
                        }
                        fingerPositionsQueue.Enqueue(new DeltaPositionTime(args.Notice.ScreenPoint - this.lastFingerPosition, Time.deltaTime));

                        this.Move(this.lastFingerPosition, args.Notice.ScreenPoint);
                        this.lastFingerPosition = args.Notice.ScreenPoint;

                        if (this.waitDoubleTapDragEnumerator != null)
                        {
                            // Moving more than 1% of screen height from the start, e.g. 10 px on a
                            // 1000 px screen, ends the wait, so a pan cannot lead into
                            // drag-to-zoom.
                            if ((this.lastFingerPosition - this.startFingerPosition).magnitude / Screen.height > 0.01f)
                            {
                                StopCoroutine(this.waitDoubleTapDragEnumerator);
                                this.waitDoubleTapDragEnumerator = null;
                            }
                        }
                    }
                }
            }
        }
         
        private void OnPointerMoveEnded(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // Only the sensor that registered this finger may end it.
            if (this.oneFingerSensorDict.ContainsKey(args.Notice.FingerId) && this.oneFingerSensorDict[args.Notice.FingerId] == (TapSensor)sender)
            {
                this.oneFingerSensorDict.Remove(args.Notice.FingerId);
                isDoubleTapZooming = false;

                // A non-Cancel end clears the wait; after a Cancel end it keeps running, so a
                // touch starting before it expires can still become drag-to-zoom.
                if (args.Notice.TouchStatus != TouchStatus.Cancel && this.waitDoubleTapDragEnumerator != null)
                {
                    StopCoroutine(this.waitDoubleTapDragEnumerator);
                    this.waitDoubleTapDragEnumerator = null;
                }
                
                // Releases right after a pinch skip drift and only count numDriftIgnoreTouches
                // down, so lifting the pinch fingers does not fling the camera.
                if (this.numDriftIgnoreTouches == 0)
                {
                    while (this.fingerPositionsQueue.Count >= this.driftSampleMaxCount)
                    {
                        this.fingerPositionsQueue.Dequeue();
                    }
                    // The last stretch from the final move to the release point is added as one
                    // more sample.
                    fingerPositionsQueue.Enqueue(new DeltaPositionTime(args.Notice.ScreenPoint - this.lastFingerPosition, Time.deltaTime));

                    int sampleCount = 0;
                    float totalSampleDeltaTime = 0;
                    Vector2 totalDeltaPosition = Vector2.zero;
                    Vector2 averageDeltaPosition = Vector2.zero;
                    // Samples are summed from the oldest until their time would exceed
                    // driftSampleTime; e.g. five samples of 0.016 s total 0.08 s and all count,
                    // while at 0.04 s each only three do.
                    foreach (DeltaPositionTime deltaPositionTime in this.fingerPositionsQueue)
                    {
                        if (totalSampleDeltaTime + deltaPositionTime.DeltaTime > this.driftSampleTime)
                        {
                            break;
                        }

                        totalSampleDeltaTime += deltaPositionTime.DeltaTime;
                        totalDeltaPosition += deltaPositionTime.DeltaPosition;

                        sampleCount++;
                    }
                    if (sampleCount > 0)
                    {
                        averageDeltaPosition = totalDeltaPosition / sampleCount;
                    }

                    // The average is a per-sample screen delta, so a slow release below
                    // driftSensitivity leaves the camera where it is.
                    if (averageDeltaPosition.magnitude > this.driftSensitivity)
                    {
                        Vector2 driftTargetVec = args.Notice.ScreenPoint + averageDeltaPosition;
                        // The release point minus the pushed point gives a world offset opposite
                        // the finger motion, matching how Move pans; driftMagnitude then
                        // multiplies it.
                        Vector3 direction = this.targetCamera.ScreenToWorldPoint(args.Notice.ScreenPoint) - this.targetCamera.ScreenToWorldPoint(driftTargetVec);

                        direction *= this.driftMagnitude;

                        // The drift target is clamped up front so the tween ends inside the
                        // current bounds.
                        Vector2 driftTargetWorldVec = this.ClampCameraPosition(this.targetCamera.transform.position + direction);

                        Hashtable hashValue = new Hashtable();
                        hashValue.Add("x", driftTargetWorldVec.x);
                        hashValue.Add("y", driftTargetWorldVec.y);
                        hashValue.Add("delay", 0f);
                        hashValue.Add("time", this.driftTime);
                        hashValue.Add("islocal", true);
                        hashValue.Add("easetype", iTween.EaseType.easeOutQuint);

                        iTween.MoveTo(this.targetCamera.gameObject, hashValue);
                    }
                }
                else
                {
                    this.numDriftIgnoreTouches = Math.Max(this.numDriftIgnoreTouches - 1, 0);
                }
            }
        }

        /// <summary>
        /// After 0.3 s the field is cleared, so later touches are plain drags.
        /// </summary>
        private IEnumerator WaitDoubleTapDrag(object sender, NotifyEventArgs<TouchInformation> args)
        {
            yield return new WaitForSeconds(0.3f);

            this.waitDoubleTapDragEnumerator = null;
        }

        private void HandleTwoFingerMoveStarted(object sender, NotifyEventArgs<TwoFingerPointerInformation> args)
        {
            // isZooming stops one-finger handlers from panning or scaling during the pinch, and
            // the two releases that follow are excluded from drift.
            this.isZooming = true;
            this.numDriftIgnoreTouches = 2;

            if (this.waitDoubleTapDragEnumerator != null)
            {
                StopCoroutine(this.waitDoubleTapDragEnumerator);
                this.waitDoubleTapDragEnumerator = null;
            }

            this.pinchLength = (args.Notice.TouchInformation1.ScreenPoint - args.Notice.TouchInformation2.ScreenPoint).magnitude;
            // Releases the capture held by facilityTapSensor so the pinch is not also handled
            // there as a tap.
            this.facilityTapSensor.ReleaseCapture();

            // Panning during the pinch follows the midpoint of the two fingers.
            this.lastFingerPosition = (args.Notice.TouchInformation1.ScreenPoint + args.Notice.TouchInformation2.ScreenPoint) / 2;
        }

        private void HandleTwoFingerMoving(object sender, NotifyEventArgs<TwoFingerPointerInformation> args)
        {
            float currentPinchLength = (args.Notice.TouchInformation1.ScreenPoint - args.Notice.TouchInformation2.ScreenPoint).magnitude;
            // Old over new finger distance: spreading from 100 to 125 px gives 0.8, so scale 1
            // becomes 0.8 and the view zooms in.
            float ratio = this.pinchLength / currentPinchLength;
            this.pinchLength = currentPinchLength;

            this.ChangeScale(this.currentScale * ratio);
            this.pinchLength = currentPinchLength;
            
            // The midpoint pan runs after the zoom, so it uses the new orthographic size.
            var fingerPosition = (args.Notice.TouchInformation1.ScreenPoint + args.Notice.TouchInformation2.ScreenPoint) / 2;
            Move(this.lastFingerPosition, fingerPosition);
            this.lastFingerPosition = fingerPosition;
        }

        private void HandleTwoFingerMoveEnded(object sender, NotifyEventArgs<TwoFingerPointerInformation> args)
        {
            this.pinchLength = 0.0f;

            TouchInformation touchInformation = null;
            if (args.Notice.TouchInformation1.TouchStatus == TouchStatus.Phase)
            {
                touchInformation = args.Notice.TouchInformation1;
            }
            else if (args.Notice.TouchInformation2.TouchStatus == TouchStatus.Phase)
            {
                touchInformation = args.Notice.TouchInformation2;
            }

            if (touchInformation != null)
            {
                this.lastFingerPosition = touchInformation.ScreenPoint;
            }

            // あえてここで代入している
            this.lastFingerPosition = args.Notice.TouchInformation1.ScreenPoint;
            // Clearing isZooming lets a remaining finger resume panning from lastFingerPosition.
            this.isZooming = false;
        }

        /// <summary>
        /// Moves the camera against the world distance the finger travelled, so the world point
        /// under the finger stays under it, then clamps.
        /// </summary>
        private void Move(Vector3 prevPosition, Vector3 afterPosition)
        {
            if (this.targetCamera == null)
            {
                return;
            }
            this.targetCamera.transform.position -= this.targetCamera.ScreenToWorldPoint(afterPosition) - this.targetCamera.ScreenToWorldPoint(prevPosition);
            this.CameraPositionAdjustment();
        }

        private void CameraPositionAdjustment()
        {
            this.targetCamera.transform.localPosition = this.ClampCameraPosition(this.targetCamera.transform.localPosition);
        }

        /// <summary>
        /// Clamps x and y separately to availableMoveRect; z comes from the camera's current local
        /// position, so callers cannot change depth through this.
        /// </summary>
        private Vector3 ClampCameraPosition(Vector3 position)
        {
            float x = position.x;
            float y = position.y;
            if (this.availableMoveRect.xMin > x)
            {
                x = this.availableMoveRect.xMin;
            }
            if (this.availableMoveRect.xMax < x)
            {
                x = this.availableMoveRect.xMax;
            }
            if (this.availableMoveRect.yMin > y)
            {
                y = this.availableMoveRect.yMin;
            }
            if (this.availableMoveRect.yMax < y)
            {
                y = this.availableMoveRect.yMax;
            }
            return new Vector3(x, y, this.targetCamera.transform.localPosition.z);
        }

        /// <summary>
        /// Tweens only local x and y; the result is still held inside bounds by the clamp in
        /// LateUpdate.
        /// </summary>
        public void MoveCameraPosition(Vector3 position, float delay, float time)
        {
            Hashtable hashValue = new Hashtable();
            hashValue.Add("x", position.x);
            hashValue.Add("y", position.y);
            hashValue.Add("delay", delay);
            hashValue.Add("time", time);
            hashValue.Add("islocal", true);
            hashValue.Add("easetype", iTween.EaseType.easeOutSine);
            
            iTween.MoveTo(this.targetCamera.gameObject, hashValue);
        }

        /// <summary>
        /// Stops every tween on the camera object, including a running drift or MoveCameraPosition.
        /// </summary>
        public void StopCamera()
        {
            iTween.Stop(this.targetCamera.gameObject);
        }

        /// <summary>
        /// LateUpdate runs after all Update calls each frame, so positions set by tweens or other
        /// code are pulled back into bounds before rendering.
        /// </summary>
        void LateUpdate()
        {
            this.CameraPositionAdjustment();
        }
    }
}
