/*
 * Drives one unit's body on the war field and its floating status icon in the UI layer. Initialize
 * finds the sibling controllers for appearance, movement, attack and defeat on the unit object and
 * the alignment and depth controllers on the icon, sets up the icon's animation layers, and hooks
 * the collision and touch sensors; it must run before any other member. Most public methods
 * forward to those controllers and hand back their coroutines for the caller to run.
 * UpdatePosition finds the ground under the body by a raycast and projects that point from the
 * main camera into UI space to place the icon. A touch sensor turns presses into taps or long
 * taps, and the selectable animation moves through a shared Idle, Selectable, Stopping state.
 */
namespace Landetix.GameComponent.WarField.Controller
{
    using UnityEngine;
    using Landetix.GameComponent.WarField.Model;
    using Landetix.GameComponent.WarField.Model.Skill.Effect;
    using TeldaRel;
    using TeldaRel.Touch;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Landetix.GameComponent.Common.Sound;

    /// <summary>
    /// Lives on the unit's body object, which must also carry the appearance, move,
    /// attack-animation and defeat-animation controllers that Initialize looks up with
    /// GetComponent.
    /// </summary>
    public class UnitController : GameBehaviour
    {
        /// <summary>
        /// Set once in Initialize; compared by reference with the battle's attacking unit and the
        /// war field's defending unit.
        /// </summary>
        public IUnit Unit { get; private set; }

        /// <summary>
        /// Also sets the icon's placement and tap radius: CalcStatusLocalPosition raises the icon
        /// by half of it, and a touch counts only within 0.6 times it of the icon centre.
        /// </summary>
        public float StatusIconFrameWidth
        {
            get { return this.appearanceController.StatusIconFrameWidth; }
        }

        public int StatusIconIndex
        {
            get { return this.unitStatusIconDepthController.StatusIconIndex; }
        }

        public bool HasAppeared
        {
            get { return this.appearanceController.HasAppeared; }
        }

        /// <summary>
        /// Set to 1.0 in Initialize and changed nowhere in this class; it scales
        /// statusHeightFromGround in UpdatePosition.
        /// </summary>
        public float Scale
        {
            get { return this.scale; }
        }

        public GameObject StatusIcon
        {
            get { return this.statusIconGameObject; }
        }

        /// <summary>
        /// Projected through the main camera, so x and y are pixels and z is the distance in front
        /// of that camera.
        /// </summary>
        public Vector3 ScreenPosition
        {
            get { return Camera.main.WorldToScreenPoint(this.transform.position); }
        }

        /// <summary>
        /// Stored on the current battle, not on this controller, and only while this unit is that
        /// battle's attacking unit; otherwise the getter returns null and the setter drops the
        /// value.
        /// </summary>
        public Vector3? StopPosition {
            get
            {
                var battle = this.warFieldController.WarField.CurrentBattle;
                if (battle != null && battle.AttackingUnit == this.Unit)
                {
                    return battle.AttackingUnitStopPosition;
                }
                return null;
            }
            set
            {
                var battle = this.warFieldController.WarField.CurrentBattle;
                if (battle != null && battle.AttackingUnit == this.Unit)
                {
                    battle.AttackingUnitStopPosition = value;
                }
            }
        }

        private GameObject statusIconGameObject;

        private Animation statusIconAnim;

        private Animation statusContentAnim;

        private Camera uiCamera;

        /// <summary>
        /// Capsule used in battle so attacking and defending icons detect each other; the touch box
        /// below is the tap region. ActAsAttackingUnit, ActAsDefendingUnit and
        /// EnableTouchingStatusIcon switch between the two.
        /// </summary>
        private CapsuleCollider statusCollider;

        private BoxCollider statusTouchCollider;

        /// <summary>
        /// Ground surface hit by the downward ray in UpdatePosition.
        /// </summary>
        private BoxCollider terrainCollider;

        /// <summary>
        /// Ray and hit are kept as fields and reused by every UpdatePosition call; only the ray
        /// origin changes, and the direction stays down.
        /// </summary>
        private RaycastHit raycastHit;

        private Ray ray;

        private IDisplacementSensor statusDisplacementSensor;

        private WarFieldController warFieldController;

        private UnitAppearanceController appearanceController;

        private UnitMoveController moveController;

        private UnitAttackAnimationController attackAnimationController;

        private UnitDefeatAnimationController defeatAnimationController;

        private UnitStatusIconAlignmentController unitStatusIconAlignmentController;

        private UnitStatusIconDepthController unitStatusIconDepthController;

        private UnitStatusController unitStatusController;

        private UnitStatusCollisionController statusCollisionController;

        private UnitSelectorController unitSelectorController;

        /// <summary>
        /// Idle means no selectable animation, Selectable means PlaySelectableLoop is running, and
        /// Stopping means PlayStopSelectable is easing back to Idle. Each coroutine watches this
        /// value to know when the other has taken over.
        /// </summary>
        private enum StatusAnimationState
        {
            Idle,
            Selectable,
            Stopping
        }

        /// <summary>
        /// Main camera rotation and orthographic size from the last projection; Update compares
        /// against them to detect camera changes.
        /// </summary>
        private Quaternion cameraRotationCache;

        private float cameraSize;

        private float scale;

        /// <summary>
        /// World height above the ground hit point, times scale; with scale 1.0 the icon base sits
        /// 0.1 above the terrain.
        /// </summary>
        private float statusHeightFromGround = .1f;

        /// <summary>
        /// Last ground-projected point from UpdatePosition; reused when only the camera changes.
        /// </summary>
        private Vector3 statusIconBasePosition;

        /// <summary>
        /// Run on a completed tap. Appear, PlaySelectable and StopSelectable reset it to Select,
        /// and PlaySelectableWithAction replaces it. When it is null a press neither pops the icon
        /// nor does anything on release.
        /// </summary>
        private Action onTapStatusAction;

        /// <summary>
        /// Null until EnableLongTap, so long presses do nothing by default.
        /// </summary>
        private Action onLongTapStatusAction;

        /// <summary>
        /// True from an accepted press until release, long tap or cancel; MoveEnded only treats a
        /// release as a tap while it is set.
        /// </summary>
        private bool isTapStarted;

        /// <summary>
        /// Records that the scale-up clip ran, so PlayStopSelectable plays the scale-down once and
        /// only when needed.
        /// </summary>
        private bool isScaledUp;

        private StatusAnimationState currentStatusAnimationState = StatusAnimationState.Idle;

        /// <summary>
        /// Seconds a touch must last to count as a long tap.
        /// </summary>
        private float tapThresholdTime = .4f;

        /// <summary>
        /// When this is false and calcSatusIconLocalPosition is set, the icon position comes from
        /// that function instead of the ground projection; with no function, the projection is used
        /// either way.
        /// </summary>
        private bool isStatusIconFollowingBody;

        private Func<Vector3> calcSatusIconLocalPosition;

        /// <summary>
        /// Collects the unsubscribe actions added in Initialize; it starts with an empty handler so
        /// OnDestroy can invoke it even if Initialize never ran.
        /// </summary>
        private event Action destroy = () => { };

        /// <summary>
        /// Caches the camera state so the first Update does not reproject the icon unless the
        /// camera has already changed.
        /// </summary>
        private void Start()
        {
            this.cameraRotationCache = Camera.main.transform.rotation;
            this.cameraSize = Camera.main.orthographicSize;
        }

        /// <summary>
        /// The projection depends on camera rotation and orthographic size, so the icon is placed
        /// again only when one of them changes; otherwise it keeps its last position until
        /// UpdatePosition runs.
        /// </summary>
        private void Update()
        {
            if(this.statusIconGameObject != null) {
                if(this.cameraRotationCache != Camera.main.transform.rotation || this.cameraSize != Camera.main.orthographicSize) {
                    this.UpdateStatusIconPosition(this.statusIconBasePosition);
                    this.cameraRotationCache = Camera.main.transform.rotation;
                    this.cameraSize = Camera.main.orthographicSize;
                }
            }
        }

        private void OnDestroy()
        {
            this.destroy();
        }

        /// <summary>
        /// Call once before any other member. The sibling controllers get this instance and the war
        /// field, the animation clips get their layers, and collision and touch handlers are hooked
        /// up. It ends in touch mode, with the box on and the capsule off, and with the icon
        /// inactive until an appear routine shows it.
        /// </summary>
        public void Initialize(IUnit unit, GameObject statusIconGameObject, WarFieldController warFieldController)
        {
            this.Unit = unit;
            this.statusIconGameObject = statusIconGameObject;
            this.warFieldController = warFieldController;
            var uiRoot = this.warFieldController.GetComponentInChildren<UIRoot>();
            this.uiCamera = uiRoot.GetComponentInChildren<Camera>();

            this.terrainCollider = this.warFieldController.TerrainCollider;
            // The origin is only a placeholder; UpdatePosition moves it above the body before each
            // cast.
            this.ray = new Ray(new Vector3(0.0f, 0.0f, 0.0f), Vector3.down);
            this.raycastHit = new RaycastHit();
            this.scale = 1.0f;
            this.unitSelectorController = warFieldController.UIRootController.UnitSelectorController;

            this.unitStatusController = warFieldController.UIRootController.UnitStatusController;

            this.appearanceController = this.GetComponent<UnitAppearanceController>();
            this.appearanceController.Initialize(this, warFieldController);

            this.moveController = this.GetComponent<UnitMoveController>();
            this.moveController.Initialize(this, warFieldController);

            this.attackAnimationController = this.GetComponent<UnitAttackAnimationController>();
            this.attackAnimationController.Initialize(this, warFieldController);

            this.defeatAnimationController = this.GetComponent<UnitDefeatAnimationController>();
            this.defeatAnimationController.Initialize(this, warFieldController);

            this.unitStatusIconAlignmentController = this.statusIconGameObject.GetComponent<UnitStatusIconAlignmentController>();
            this.unitStatusIconAlignmentController.Initialize(this, warFieldController);

            this.unitStatusIconDepthController = this.statusIconGameObject.GetComponent<UnitStatusIconDepthController>();
            this.unitStatusIconDepthController.Initialize(this, warFieldController);

            this.currentStatusAnimationState = StatusAnimationState.Idle;

            this.statusIconAnim = this.statusIconGameObject.GetComponent<Animation>();
            // Unity's Play stops other clips on the same layer, so clips on different layers
            // overlay each other. Paired clips share a layer so each replaces the other: scale up
            // and down, text invert and rewind, alignment show and hide, dim and undim.
            this.statusIconAnim.wrapMode = WrapMode.Once;

            // Appear and Pop sit on separate layers so a pop can overlay the appear motion.
            this.statusIconAnim["UnitIconAppear"].layer = 0;
            this.statusIconAnim["UnitIconAppear"].wrapMode = WrapMode.Once;

            this.statusIconAnim["UnitIconPop"].layer = 1;
            this.statusIconAnim["UnitIconPop"].wrapMode = WrapMode.Once;

            // The "Content" child carries the content animations and the "Collider" child used
            // below.
            var alignmentStatusIconGameObject = this.statusIconGameObject.transform.Find("Content").gameObject;
            this.statusContentAnim = alignmentStatusIconGameObject.GetComponent<Animation>();
            this.statusContentAnim.wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconBound"].layer = 0;
            this.statusContentAnim["UnitIconBound"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconScaleUp"].layer = 1;
            this.statusContentAnim["UnitIconScaleUp"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconScaleDown"].layer = 1;
            this.statusContentAnim["UnitIconScaleDown"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconTextColorInvert"].layer = 2;
            this.statusContentAnim["UnitIconTextColorInvert"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconTextColorRewind"].layer = 2;
            this.statusContentAnim["UnitIconTextColorRewind"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconAlignmentShow"].layer = 3;
            this.statusContentAnim["UnitIconAlignmentShow"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconAlignmentHide"].layer = 3;
            this.statusContentAnim["UnitIconAlignmentHide"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconDim"].layer = 4;
            this.statusContentAnim["UnitIconDim"].wrapMode = WrapMode.Once;

            this.statusContentAnim["UnitIconUndim"].layer = 4;
            this.statusContentAnim["UnitIconUndim"].wrapMode = WrapMode.Once;

            var collider = alignmentStatusIconGameObject.transform.Find("Collider");
            {
                this.statusCollisionController = collider.GetComponent<UnitStatusCollisionController>();
                this.statusCollisionController.Initialize(this);
                // Kept in a local so the destroy handler can remove the same delegate it added.
                Action<Collider> onTriggerEnter = other => {
                    this.OnStatusCollisionTriggerEnter(other);
                };
                this.statusCollisionController.TriggerEnter += onTriggerEnter;
                this.destroy += () => {
                    this.statusCollisionController.TriggerEnter -= onTriggerEnter;
                };
            }

            this.statusCollider = collider.GetComponent<CapsuleCollider>();
            this.statusTouchCollider = collider.GetComponent<BoxCollider>();

            // Added at runtime to the body object, but it watches the icon's touch box as seen
            // through the UI camera.
            this.statusDisplacementSensor = this.gameObject.AddComponent<DisplacementSensor>();
            if (this.statusDisplacementSensor != null)
            {
                this.statusDisplacementSensor.RegionDetection.Collider = this.statusTouchCollider;
                this.statusDisplacementSensor.RegionDetection.Camera = this.uiCamera;
                this.statusDisplacementSensor.DisplacementMoveStarted += this.OnDisplacementMoveStarted;
                this.statusDisplacementSensor.DisplacementMoving += this.OnDisplacementMoving;
                this.statusDisplacementSensor.DisplacementMoveEnded += this.OnDisplacementMoveEnded;
                // A cancel from the UI root clears the pending tap, so a later release is ignored.
                this.warFieldController.UIRootController.CancelDisplacementInput += this.OnDisplacementInputCacnel;
                this.destroy += () => {
                    this.warFieldController.UIRootController.CancelDisplacementInput -= this.OnDisplacementInputCacnel;
                };
            }

            this.statusCollider.enabled = true;
            // Leaves the touch box on and the capsule off.
            this.EnableTouchingStatusIcon();

            // Hidden until one of the appear routines reveals it.
            this.statusIconGameObject.SetActive(false);
        }

        /// <summary>
        /// Puts the body on the anchor's x and z with y at 0; only the icon's height comes from the
        /// terrain raycast in UpdatePosition.
        /// </summary>
        public void InitializePosition()
        {
            var areaController = this.warFieldController.GetAreaControllerByAreaID(this.Unit.CurrentArea.ID);
            var anchor = areaController.transform;
            this.transform.position = new Vector3(anchor.position.x, 0.0f, anchor.position.z);
        }

        /// <summary>
        /// Resets the tap action to Select, then returns the appearance coroutine without starting
        /// it; the caller must run it.
        /// </summary>
        public IEnumerator Appear(Action callback)
        {
            this.onTapStatusAction = this.Select;
            return this.appearanceController.Appear(callback);
        }

        public IEnumerator AppearDefendingUnit(Action callback)
        {
            this.onTapStatusAction = this.Select;
            return this.appearanceController.AppearDefendingUnit(callback);
        }

        public IEnumerator AppearAttackingUnit(Action callback)
        {
            this.onTapStatusAction = this.Select;
            return this.appearanceController.AppearAttackingUnit(callback);
        }

        public void ChangeStatusIconAlpha(float alpha)
        {
            this.appearanceController.ChangeStatusIconAlpha(alpha);
        }

        /// <summary>
        /// Yields one frame before polling, then waits for the pop clip to stop before calling
        /// back.
        /// </summary>
        public IEnumerator Pop(Action callback = null)
        {
            this.statusIconAnim.Play("UnitIconPop");
            yield return null;

            while (this.statusIconAnim.IsPlaying("UnitIconPop"))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void RemoveSkillEffect(ISkillEffect skillEffect, Action callback)
        {
            this.appearanceController.RemoveSkillEffect(skillEffect, callback);
        }

        public IEnumerator ShowTextLabel(Action callback)
        {
            return this.appearanceController.ShowTextLabel(callback);
        }

        public void ClearTextLabel()
        {
            this.appearanceController.ClearTextLabel();
        }

        public void UpdateLifeText()
        {
            this.appearanceController.UpdateLifeText();
        }

        /// <summary>
        /// Brings the icon to the front and shows its label. When other living units share the
        /// area, their labels are cleared so only this one shows. Tapping then selects the area,
        /// and the loop runs with scale-up and bounce.
        /// </summary>
        public void PlaySelectable()
        {
            this.unitStatusIconDepthController.ShowStatusIconInFront();
            this.appearanceController.ShowSkillEffect(null);
            this.StartCoroutine(this.ShowTextLabel(null));
            IArea currentArea = this.Unit.CurrentArea;

            List<IUnit> units = currentArea.GetAlignedUnitsAlive();
            if (units.Count > 1)
            {
                foreach (var unit in units)
                {
                    if (unit != Unit)
                    {
                        UnitController unitController = this.warFieldController.GetUnitControllerByUnit(unit);
                        unitController.ClearTextLabel();
                    }
                }
            }

            this.onTapStatusAction = this.Select;
            this.StartCoroutine(this.PlaySelectableLoop(true, true));
        }

        /// <summary>
        /// Same as PlaySelectable, but with a caller-chosen tap action and scale-up option; it
        /// always bounces and leaves other units' labels alone.
        /// </summary>
        public void PlaySelectableWithAction(Action onTapAction, bool withScaleUp)
        {
            this.onTapStatusAction = onTapAction;
            this.StartCoroutine(this.ShowTextLabel(null));
            this.StartCoroutine(this.PlaySelectableLoop(withScaleUp, true));
        }

        public void PlaySelectableWithAction(Action onTapAction, bool withScaleUp, bool withBound)
        {
            this.onTapStatusAction = onTapAction;
            this.StartCoroutine(this.ShowTextLabel(null));
            this.StartCoroutine(this.PlaySelectableLoop(withScaleUp, withBound));
        }

        /// <summary>
        /// Resets the tap action, then returns the stopping coroutine with no callback.
        /// </summary>
        public IEnumerator StopSelectable()
        {

            this.onTapStatusAction = this.Select;
            return StopSelectable(null);
        }

        /// <summary>
        /// Unity cannot start a coroutine on an inactive object, so in that case the callback runs
        /// at once and no stop animation plays.
        /// </summary>
        public IEnumerator StopSelectable(Action callback)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            this.onTapStatusAction = this.Select;
            yield return this.StartCoroutine(this.PlayStopSelectable(callback));
        }

        /// <summary>
        /// On entry from Idle or Stopping it whitens the icon, clears the halo, and plays scale-up
        /// and text invert; then it marks Selectable and bounces. It waits while any content clip
        /// plays, updating the halo, and repeats the bounce until PlayStopSelectable moves the
        /// state away from Selectable.
        /// </summary>
        private IEnumerator PlaySelectableLoop(bool withScaleUp, bool withBound)
        {
            while (true)
            {
                StatusAnimationState lastState = this.currentStatusAnimationState;
                if (this.currentStatusAnimationState == StatusAnimationState.Idle || this.currentStatusAnimationState == StatusAnimationState.Stopping)
                {
                    this.appearanceController.UpdateStatusIconColor(Color.white);
                    this.appearanceController.ChangeHaloAlpha(0.0f);
                    if (withScaleUp)
                    {
                        this.statusContentAnim.Play("UnitIconScaleUp");
                        this.isScaledUp = true;
                    }
                    this.statusContentAnim.Play("UnitIconTextColorInvert");
                }

                this.currentStatusAnimationState = StatusAnimationState.Selectable;
                if (withBound)
                {
                    this.statusContentAnim.Play("UnitIconBound");
                }
                yield return null;

                // isPlaying is true while any clip on the content Animation plays, on any layer.
                while (this.statusContentAnim.isPlaying && this.currentStatusAnimationState == StatusAnimationState.Selectable)
                {
                    this.appearanceController.UpdateHaloAlpha();
                    yield return null;
                }

                this.appearanceController.UpdateHaloAlpha();
                // Any state other than Selectable means a stop has begun, so this loop ends
                // without touching the icon.
                if (currentStatusAnimationState != StatusAnimationState.Selectable)
                {
                    yield break;
                }

                // Scale-up only happens on the first pass; later passes just bounce again.
                withScaleUp = false;
            }
        }

        /// <summary>
        /// From Idle, or while another stop is already running, the callback fires at once. From
        /// Selectable it marks Stopping, sets the halo to full, cross-fades to the stop clip, and
        /// rewinds the scale and text colour. Once every clip has finished, it clears the halo,
        /// stops the clips and returns to Idle.
        /// </summary>
        private IEnumerator PlayStopSelectable(Action callback)
        {
            if (this.currentStatusAnimationState == StatusAnimationState.Idle)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }
            else if (this.currentStatusAnimationState == StatusAnimationState.Selectable)
            {
                this.currentStatusAnimationState = StatusAnimationState.Stopping;
                this.appearanceController.ChangeHaloAlpha(1.0f);
                this.statusContentAnim.CrossFade("UnitIconStop", .2f);
                if (isScaledUp)
                {
                    this.statusContentAnim.Play("UnitIconScaleDown");
                    isScaledUp = false;
                }
                this.statusContentAnim.Play("UnitIconTextColorRewind");
                yield return null;
            }
            else if (this.currentStatusAnimationState == StatusAnimationState.Stopping)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            while (this.statusContentAnim.isPlaying)
            {
                // A new PlaySelectableLoop has set Selectable during the fade, so this stop gives
                // way and only reports completion.
                if (this.currentStatusAnimationState != StatusAnimationState.Stopping)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }
                this.appearanceController.UpdateHaloAlpha();
                yield return null;
            }

            this.appearanceController.ChangeHaloAlpha(0.0f);
            this.statusContentAnim.Stop();
            this.currentStatusAnimationState = StatusAnimationState.Idle;
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void EnableLongTap()
        {
            this.onLongTapStatusAction = this.OnLongTap;
        }

        public void DisableLongTap()
        {
            this.onLongTapStatusAction = null;
        }

        public IEnumerator PlayDim()
        {
            return this.appearanceController.PlayDim();
        }

        public IEnumerator PlayUndim()
        {
            return this.appearanceController.PlayUndim();
        }

        public void ChangeStatusIconIndex(int index)
        {
            this.unitStatusIconDepthController.ChangeStatusIconIndex(index);
        }

        public void ShowStatusIconInFront()
        {
            this.unitStatusIconDepthController.ShowStatusIconInFront();
        }

        /// <summary>
        /// PrepareMove clears the slide offset first so the icon returns to its unslid position
        /// before the move coroutine runs.
        /// </summary>
        public IEnumerator Move(Action callback)
        {
            this.PrepareMove();
            return this.moveController.Move(callback);
        }

        public IEnumerator AdvanceAfterBattle(Action callback)
        {
            this.PrepareMove();
            return this.moveController.AdvanceAfterBattle(callback);
        }

        public IEnumerator BackAfterBattle(Action callback)
        {
            this.PrepareMove();
            return this.moveController.BackAfterBattle(callback);
        }

        private void PrepareMove()
        {
            this.unitStatusIconAlignmentController.ClearSlideOffset();
        }

        /// <summary>
        /// Casts straight down from 10 times the terrain's y scale, reaching up to 100 times it.
        /// With TerrainScale.y 2 and a hit 18 below, the origin is at 20, the ground at 2 and the
        /// icon base at 2.1 with scale 1.0. Only the icon moves; the body's transform is unchanged,
        /// and on a miss nothing changes.
        /// </summary>
        public void UpdatePosition()
        {
            Vector3 currentPos = this.transform.position;
            currentPos.y = 10.0f * this.warFieldController.TerrainScale.y;
            this.ray.origin = currentPos;
            bool isHit = this.terrainCollider.Raycast(this.ray, out this.raycastHit, 100.0f * this.warFieldController.TerrainScale.y);
            if (isHit)
            {
                // Draws the ray to the hit point for one second, for debugging.
                global::Debug.DrawLine(this.ray.origin, this.ray.origin - new Vector3(0.0f, this.raycastHit.distance, 0.0f), Color.white, 1.0f, true);
                Vector3 newPosition = currentPos;
                newPosition.y -= this.raycastHit.distance;
                newPosition.y += this.statusHeightFromGround * this.scale;
                this.statusIconBasePosition = newPosition;
                this.UpdateStatusIconPosition(newPosition);
            }
        }

        public void UpdateStatusIconPosition()
        {
            this.UpdateStatusIconPosition(statusIconBasePosition);
        }

        /// <summary>
        /// Does nothing while the icon is inactive, so a hidden icon keeps its old local position
        /// until the next call after it is shown.
        /// </summary>
        private void UpdateStatusIconPosition(Vector3 basePosition)
        {
            if (!this.statusIconGameObject.activeInHierarchy)
            {
                return;
            }
            if (this.isStatusIconFollowingBody || this.calcSatusIconLocalPosition == null)
            {
                this.statusIconGameObject.transform.localPosition = CalcStatusLocalPosition(basePosition, this.unitStatusIconAlignmentController.CurrentSlideOffset);
            }
            else
            {
                this.statusIconGameObject.transform.localPosition = calcSatusIconLocalPosition();
            }
        }

        public void ClearSlideOffset()
        {
            this.unitStatusIconAlignmentController.ClearSlideOffset();
        }

        public IEnumerator AlignStatusIcons(Action callback)
        {
            return this.unitStatusIconAlignmentController.Align(callback);
        }

        public IEnumerator AlignStatusIcons(List<UnitController> unitControllers, Action callback)
        {
            return this.unitStatusIconAlignmentController.Align(unitControllers, callback);
        }

        public IEnumerator AlignStatusIcons(List<UnitController> unitControllers, Action callback, float? forcedSlideRate, bool alignLastOne)
        {
            return this.unitStatusIconAlignmentController.Align(unitControllers, callback, forcedSlideRate, alignLastOne);
        }

        public IEnumerator PlayStatusIconAlignmentShow(Action callback)
        {
            return this.unitStatusIconAlignmentController.PlayAlignmentShow(callback);
        }

        public IEnumerator PlayStatusIconAlignmentHide(Action callback)
        {
            return this.unitStatusIconAlignmentController.PlayAlignmentHide(callback);
        }

        public void StopStatusIconAlignmentHide()
        {
            this.unitStatusIconAlignmentController.StopAlignmentHide();
        }

        public IEnumerator SlideStatusIcon(float offsetX, Action callback)
        {
            return this.unitStatusIconAlignmentController.Slide(offsetX, callback);
        }

        /// <summary>
        /// Starts the coroutine itself, so callers pass a callback instead of yielding.
        /// </summary>
        public void ChangeLife(uint startValue, bool withEffect, Action callback)
        {
            this.StartCoroutine(this.PlayLifeChange(startValue, withEffect, callback));
        }

        /// <summary>
        /// The recovery effect plays only when life rose above startValue and withEffect is set.
        /// For example, from 100 to 120 plays the effect and sound, waits 0.5 s, updates the text,
        /// then waits 1.5 s more. A drop from 120 to 100 updates the text at once. The callback
        /// comes one frame later.
        /// </summary>
        private IEnumerator PlayLifeChange(uint startValue, bool withEffect, Action callback)
        {
            uint currentLife = this.Unit.TotalRemainingLife();
            bool playingEffect = false;
            if (currentLife > startValue && withEffect)
            {
                playingEffect = true;
                SkillEffect.Vfx.SkillVfxControllerFactory vfxControllerFactory = new SkillEffect.Vfx.SkillVfxControllerFactory();
                SkillEffect.Vfx.ISkillVfxController vfxController = vfxControllerFactory.GetOrCreateVfx(typeof(SkillEffect.Vfx.RecoverUnitLifeVfxController), this.StatusIcon);
                vfxController.Play(() =>
                {
                    // The effect controller is destroyed when its playback finishes.
                    Destroy(vfxController as SkillEffect.Vfx.RecoverUnitLifeVfxController);
                });
                DeALAudio.Instance.Play("BattleSkillRepairSE", "SkillRecovery");
                yield return new WaitForSeconds(.5f);
            }

            this.UpdateLifeText();
            bool isButtonUpdated = true;
            if (playingEffect)
            {
                yield return new WaitForSeconds(1.5f);
            }

            while (!isButtonUpdated)
            {
                yield return null;
            }
            yield return null;
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void Die(UnitController opponentUnitController, bool advanceAttackingUnit, Action callback)
        {
            this.defeatAnimationController.Play(opponentUnitController, advanceAttackingUnit, callback);
        }

        public void Disappear(Action callback)
        {
            this.appearanceController.DisappearUnit(callback);
        }

        /// <summary>
        /// Reacts only to a collider whose children carry a status collision controller for the war
        /// field's defending unit. The capsule is then turned off so the hit is handled once, the
        /// stop position is stored on the battle, and the move controller halts.
        /// </summary>
        private void OnStatusCollisionTriggerEnter(Collider other)
        {
            var unitStatusCollisionController = other.GetComponentInChildren<UnitStatusCollisionController>();
            if (unitStatusCollisionController == null)
            {
                return;
            }
            if (unitStatusCollisionController.Unit != this.warFieldController.WarField.DefendingUnit)
            {
                return;
            }

            this.statusCollider.enabled = false;

            this.StopPosition = transform.position;
            this.moveController.StopOnCollide(unitStatusCollisionController);
        }

        /// <summary>
        /// Following mode means the icon is placed again from the ground projection, with the
        /// current slide offset.
        /// </summary>
        public void StartStatusIconFollowingBody()
        {
            this.isStatusIconFollowingBody = true;
            this.calcSatusIconLocalPosition = null;
        }
        /// <summary>
        /// Hands icon placement to the given function until StartStatusIconFollowingBody is called.
        /// </summary>
        public void StopStatusIconFollowingBody(Func<Vector3> calcSatusIconLocalPosition)
        {
            this.isStatusIconFollowingBody = false;
            this.calcSatusIconLocalPosition = calcSatusIconLocalPosition;
        }

        /// <summary>
        /// During battle the capsule is on so the icons can collide, and the touch box is off so
        /// the icons cannot be tapped.
        /// </summary>
        public void ActAsAttackingUnit()
        {
            this.statusTouchCollider.enabled = false;
            this.statusCollider.enabled = true;
        }

        public void ActAsDefendingUnit()
        {
            this.statusTouchCollider.enabled = false;
            this.statusCollider.enabled = true;
        }

        public void EnableTouchingStatusIcon()
        {
            this.statusTouchCollider.enabled = true;
            this.statusCollider.enabled = false;
        }

        /// <summary>
        /// Turns off only the touch box and leaves the capsule as it is.
        /// </summary>
        public void DisableTouchingStatusIcon()
        {
            this.statusTouchCollider.enabled = false;
        }

        /// <summary>
        /// Eases the icon back to its regular spot over 0.3 s with easeOutQuint, then returns to
        /// following mode. While the tween runs, each update calls UpdatePosition, and the
        /// installed function blends the starting local position with the unslid regular position
        /// by the tween's rate. At rate 0.5 the icon sits midway. If the icon already follows the
        /// body, the callback runs at once.
        /// </summary>
        public IEnumerator StartStatusIconFollowingBodyRoutine(Action callback)
        {
            if (this.isStatusIconFollowingBody)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            var startLocalPos = this.statusIconGameObject.transform.localPosition;
            bool isDone = false;
            float rate = 0;
            Action<float> onUpdate = val => {
                rate = val;
                this.UpdatePosition();
            };
            Action onComplete = () => {
                isDone = true;
            };
            iTween.ValueTo(this.statusIconGameObject, iTween.Hash(
                    "from", 0.0f,
                    "to", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuint,
                    "time", .3f,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            this.StopStatusIconFollowingBody(() => {
                Vector3 endLocalPos = this.GetRegularStatusLocalPosition();
                return startLocalPos * (1.0f - rate) + endLocalPos * rate;
            });

            while (!isDone)
            {
                yield return null;
            }

            this.StartStatusIconFollowingBody();

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        public void RushForwardWithMomentum(bool withZoom, Action callback)
        {
            this.attackAnimationController.Play(withZoom, callback);
        }

        /// <summary>
        /// The unslid position: the ground projection with a slide offset of 0.
        /// </summary>
        public Vector3 GetRegularStatusLocalPosition()
        {
            return CalcStatusLocalPosition(this.statusIconBasePosition, 0);
        }

        /// <summary>
        /// Projects the base point through the main camera to screen space, then through the UI
        /// camera back into world space and into the icon parent's local space. It adds the slide
        /// offset to x and half the frame width to y, so the icon sits above the point. z comes
        /// from the depth controller, replacing the projected depth.
        /// </summary>
        private Vector3 CalcStatusLocalPosition(Vector3 basePosition, float slideOffset)
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(basePosition);
            screenPosition = this.uiCamera.ScreenToWorldPoint(screenPosition);
            Vector3 localPosition = this.statusIconGameObject.transform.parent.InverseTransformPoint(screenPosition);
            localPosition.x += slideOffset;
            localPosition.y += this.StatusIconFrameWidth * .5f;
            localPosition.z = this.unitStatusIconDepthController.CalcCurrentStatusLocalZ();
            return localPosition;
        }

        /// <summary>
        /// Loads the label's settings into NGUIText first, since CalculatePrintedSize measures with
        /// NGUIText's shared state.
        /// </summary>
        private Vector2 GetUILabelSize(UILabel uiLabel)
        {
            uiLabel.UpdateNGUIText();
            var size = NGUIText.CalculatePrintedSize(uiLabel.text);
            return size;
        }

        /// <summary>
        /// Ignored while UI input is locked or an alert dialog exists. Otherwise it takes the
        /// displacement-input lock and starts a tap; the pop and pressed look play only when a tap
        /// action is set.
        /// </summary>
        private void OnDisplacementMoveStarted(object sender, NotifyEventArgs<DisplacementInformation> args)
        {
            if (this.warFieldController.UIRootController.IsInputLocked)
            {
                return;
            }
            if (FindObjectOfType<Landetix.GameComponent.Common.UI.AlertDialog>() != null)
            {
                return;
            }
            this.warFieldController.UIRootController.LockDisplacementInput();
            this.isTapStarted = true;
            if (this.onTapStatusAction != null)
            {
                StartCoroutine(this.Pop(null));
                this.appearanceController.PlayStatusIconPressed();
            }
        }

        /// <summary>
        /// If the finger moves beyond 0.6 times the frame width from the icon (60 for a width of
        /// 100), the sensor is switched off and on. After 0.4 s of holding, the lock is released
        /// and the tap is cleared so the later release is not a tap; the long-tap action runs if
        /// one is set.
        /// </summary>
        private void OnDisplacementMoving(object sender, NotifyEventArgs<DisplacementInformation> args)
        {
            TouchInformation touchInfo = args.Notice.TouchInformation;
            float touchDistanceInLocal = this.CalcLocalDistanceBetweenStatusIconAndTouch(touchInfo.ScreenPoint);
            if (touchDistanceInLocal > StatusIconFrameWidth * .6f)
            {
                this.statusDisplacementSensor.IsEnabled = false;
                this.statusDisplacementSensor.IsEnabled = true;
            }

            if (touchInfo.Time - touchInfo.BeganTime >= tapThresholdTime && this.isTapStarted)
            {
                this.warFieldController.UIRootController.UnlockDisplacementInput();
                this.isTapStarted = false;
                if (this.onLongTapStatusAction != null)
                {
                    this.appearanceController.PlayStatusIconReleased();
                    this.onLongTapStatusAction();
                }
            }
        }

        /// <summary>
        /// The pressed look is always released. A tap fires only if a tap is still pending, the
        /// touch truly ended and not otherwise, and the finger lifted within 0.6 times the frame
        /// width of the icon.
        /// </summary>
        private void OnDisplacementMoveEnded(object sender, NotifyEventArgs<DisplacementInformation> args)
        {
            TouchInformation touchInfo = args.Notice.TouchInformation;
            this.appearanceController.PlayStatusIconReleased();
            if (isTapStarted == false)
            {
                return;
            }

            this.warFieldController.UIRootController.UnlockDisplacementInput();
            this.isTapStarted = false;
            if (touchInfo == null || touchInfo.TouchStatus != TouchStatus.Ended)
            {
                return;
            }
            float touchDistanceInLocal = this.CalcLocalDistanceBetweenStatusIconAndTouch(touchInfo.ScreenPoint);

            if (touchDistanceInLocal > StatusIconFrameWidth * .6f)
            {
                return;
            }
            this.OnTap();
        }

        /// <summary>
        /// Measured in the icon parent's local plane with z ignored; the touch is converted through
        /// the UI camera at depth 1.
        /// </summary>
        private float CalcLocalDistanceBetweenStatusIconAndTouch(Vector2 screenPoint)
        {
            var statusLocalPos = this.statusIconGameObject.transform.localPosition;
            statusLocalPos.z = 0;
            var touchScreenPos = this.uiCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1));
            var touchLocalPos = this.statusIconGameObject.transform.parent.InverseTransformPoint(touchScreenPos);
            touchLocalPos.z = 0;

            statusLocalPos.z = 0;
            var screenDistance = Vector3.Distance(statusLocalPos, touchLocalPos);
            return screenDistance;
        }

        private void OnDisplacementInputCacnel()
        {
            this.isTapStarted = false;
        }

        private void OnTap()
        {
            if (this.onTapStatusAction != null)
            {
                this.onTapStatusAction();
                return;
            }
        }

        /// <summary>
        /// Input is locked only when the area reports that the selection took effect.
        /// </summary>
        private void Select()
        {
            if (this.Unit.CurrentArea.Select())
            {
                this.warFieldController.UIRootController.LockInput();
            }
        }

        /// <summary>
        /// Does nothing for an auto or missing player, while a skill effect is pending, a unit is
        /// moving or a battle is running, or when the touch box is off.
        /// </summary>
        private void OnLongTap()
        {
            var player = this.warFieldController.WarField.GetCurrentPlayer();
            if (player == null || player.IsAuto)
            {
                return;
            }

            if (this.warFieldController.WarField.GetCurrentPlayer().CurrentSkillEffect != null)
            {
                return;
            }

            if (this.warFieldController.WarField.CurrentMovingUnit != null)
            {
                return;
            }

            if (this.warFieldController.WarField.CurrentBattle != null)
            {
                return;
            }

            if (!this.statusTouchCollider.enabled)
            {
                return;
            }

            // More than one living unit opens the selector, except exactly two that are both
            // user-side and able to move. For example, three units give the selector, two movable
            // user units or a single unit give this unit's status panel, and a user unit with an
            // enemy gives the selector.
            List<IUnit> units = this.Unit.CurrentArea.CurrentUnits.FindAll(unit => unit.IsAlive());
            bool isGalleryMode = false;
            if (units.Count > 1)
            {
                isGalleryMode = true;
                if (units.Count == 2)
                {
                    if (units.FindAll(unit => unit.Side == Side.User && unit.CanMove()).Count == 2)
                    {
                        isGalleryMode = false;
                    }
                }
            }

            // The selector opens without a background and the status panel with one; both hide the
            // HUD and footer first.
            if (isGalleryMode)
            {
                this.warFieldController.UIRootController.LockInput();
                this.unitSelectorController.HideHudBeforeShow = true;
                this.unitSelectorController.HideFooterBeforeShow = true;
                this.unitSelectorController.ShowBackgroundOnShow = false;
                this.unitSelectorController.Show(units, null);
            }
            else
            {
                this.warFieldController.UIRootController.LockInput();
                this.unitStatusController.HideHudBeforeShow = true;
                this.unitStatusController.HideFooterBeforeShow = true;
                this.unitStatusController.ShowBackgroundOnShow = true;
                this.unitStatusController.Show(this.Unit, null, null);
            }
        }
    }
}
