/*
 * Runs one war-field unit and the status icon that floats over it on the UI layer. Initialize
 * looks up helper controllers on the unit and on the icon object, gives each of them this
 * controller, sets up the icon's animation layers and colliders, and registers touch events; most
 * other public methods then hand off to those helpers. The icon is placed by casting a ray down to
 * the terrain under the unit and mapping that ground point through the main camera into the UI
 * camera's space, and it is placed again whenever the main camera turns or zooms. A three-state
 * pulse (Idle, Selectable, Stopping) is shared by the selectable loop, the stop routine and
 * LeaveUnit. Touch events from a displacement sensor are sorted into tap or long tap by hold time
 * and drift, and then run the stored tap or long-tap action.
 */
using TeldaRel;
using TeldaRel.Touch;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.NPCWarField.Controller {
	public class UnitController : GameBehaviour {
		/// <summary>
		/// ステータスアイコンの地面からの高さ
		/// </summary>
		private float statusHeightFromGround = 0.1f;

		/// <summary>
		/// Seconds a touch must be held, counted from the touch's start time, before
		/// OnDisplacementMoving treats it as a long tap.
		/// </summary>
		private float tapThresholdTime = 0.4f;
		/// <summary>
		/// Largest allowed distance, in screen units, between where a touch began and where it is
		/// now for it to count as a tap or long tap; a touch that drifts further does neither.
		/// </summary>
		private float tapThresholdDistance = 20f;

		/// <summary>
		/// Icon object passed to Initialize; its position is always set in its parent's local
		/// space.
		/// </summary>
		private GameObject statusIconGameObject;
		private Animation statusIconAnim;
		/// <summary>
		/// Animation on the icon's "Content" child, which plays the bound, scale, colour, alignment
		/// and dim clips.
		/// </summary>
		private Animation statusContentAnim;
		/// <summary>
		/// First camera found under the UIRoot; used to turn screen points into UI-space positions
		/// and as the camera for touch hit tests.
		/// </summary>
		private Camera uiCamera;

		/// <summary>
		/// ステータスアイコンの当たり判定
		/// </summary>
		private CapsuleCollider statusCollider;

		/// <summary>
		/// Box collider on the same "Collider" child as the capsule. It is the sensor's touch
		/// region, and the methods that switch one of these two colliders on switch the other off.
		/// </summary>
		private BoxCollider statusTouchCollider;

		/// <summary>
		/// Terrain collider that UpdatePosition casts against; only the ray's origin changes
		/// between calls.
		/// </summary>
		private BoxCollider terrainCollider;
		private RaycastHit raycastHit;
		private Ray ray;

		/// <summary>
		/// ステータスボタンに触れた時間や座標を監視する
		/// </summary>
		private IDisplacementSensor statusDisplacementSensor;

		private WarFieldController warFieldController;
		private UnitAppearanceController appearanceController;
		private UnitMoveController moveController;
		private UnitAttackAnimationController attackAnimationController;
		private UnitDefeatAnimationController defeatAnimationController;
		private UnitStatusIconAlignmentController unitStatusIconAlignmentController;
		private UnitStatusIconDepthController unitStatusIconDepthController;
		private UnitStatusCollisionController statusCollisionController;
		private NPCUnitStatusController npcUnitStatusController;

		/// <summary>
		/// Camera rotation and orthographic size seen in the last Update, kept so the icon is
		/// re-projected only when one of them changes.
		/// </summary>
		private Quaternion cameraRotationCache;
		private float cameraSize;
		/// <summary>
		/// Set to 1.0 in Initialize and not changed in this class; it scales the icon's height
		/// above the ground.
		/// </summary>
		private float scale;
		/// <summary>
		/// Ground point under the unit plus the icon height, saved by UpdatePosition and reused
		/// when the camera changes.
		/// </summary>
		private Vector3 statusIconBasePosition;
		private Action onTapStatusAction;
		private Action onLongTapStatusAction;
		/// <summary>
		/// True from a move-start that took the input lock until a long tap, a touch end or a
		/// cancel clears it; a tap only fires while it is true.
		/// </summary>
		private bool isTapStarted;
		/// <summary>
		/// Records that UnitIconScaleUp was played, so stopping plays UnitIconScaleDown once and
		/// only when needed.
		/// </summary>
		private bool isScaledUp;
		private StatusAnimationState currentStatusAnimationState;
		/// <summary>
		/// When true, the icon's position is worked out from the ground point and slide offset;
		/// when false, calcSatusIconLocalPosition supplies it.
		/// </summary>
		private bool isStatusIconFollowingBody;
		private Func<Vector3> calcSatusIconLocalPosition;

		/// <summary>
		/// Collects the unsubscribe actions added in Initialize. It starts with an empty lambda, so
		/// invoking it in OnDestroy never finds it null.
		/// </summary>
		private event Action destroy = () => { };
		
		/// <summary>
		/// Idle means no pulse is running, Selectable means PlaySelectableLoop is looping, and
		/// Stopping means PlayStopSelectable is playing the return animations.
		/// </summary>
		private enum StatusAnimationState {
			Idle,
			Selectable,
			Stopping,
		}

		public IUnit Unit { get; private set; }
		/// <summary>
		/// ステータスアイコンのフレームの幅を返す
		/// </summary>
		/// <value>The width of the status icon frame.</value>
		public float StatusIconFrameWidth { get { return appearanceController.StatusIconFrameWidth; } }

		/// <summary>
		/// 最背面から何番目のステータスアイコンなのかを返す
		/// </summary>
		/// <value>The status icon index.</value>
		public int StatusIconIndex { get { return unitStatusIconDepthController.StatusIconIndex; } }

		public bool HasAppeared { get { return appearanceController.HasAppeared; } }

		public float Scale { get { return scale; } }

		public GameObject StatusIcon {
			get { return statusIconGameObject; }
		}

		/// <summary>
		/// Unit's world position projected through the main camera.
		/// </summary>
		public Vector3 ScreenPosition {
			get { return Camera.main.WorldToScreenPoint(transform.position); }
		}

		/// <summary>
		/// 停止位置
		/// </summary>
		/// <value>The stop position.</value>
		public Vector3? StopPosition {
			// Only has meaning while this unit is the current battle's attacking unit; at any
			// other time the getter returns null and the setter does nothing.
			get {
				if (warFieldController.WarField.CurrentBattle != null &&
						warFieldController.WarField.CurrentBattle.AttackingUnit == Unit) {
					return warFieldController.WarField.CurrentBattle.AttackingUnitStopPosition;
				}
				return null;
			}
			set {
				if (warFieldController.WarField.CurrentBattle != null &&
						warFieldController.WarField.CurrentBattle.AttackingUnit == Unit) {
					warFieldController.WarField.CurrentBattle.AttackingUnitStopPosition = value;
				}
			}
		}

		void Start() {
			cameraRotationCache = Camera.main.transform.rotation;
			cameraSize = Camera.main.orthographicSize;
		}

		void Update() {
			if (statusIconGameObject != null) {
				// Only the camera's rotation and zoom are compared, so moving the camera without
				// turning or zooming it does not re-project the icon.
				if (cameraRotationCache != Camera.main.transform.rotation || cameraSize != Camera.main.orthographicSize) {
					UpdateStatusIconPosition(statusIconBasePosition);
					cameraRotationCache = Camera.main.transform.rotation;
					cameraSize = Camera.main.orthographicSize;
				}
			}
		}

		void OnDestroy() {
			destroy();
		}

		/// <summary>
		/// Must run before the other members are used, since nearly all of them depend on the
		/// fields and helper controllers set here.
		/// </summary>
		public void Initialize(IUnit unit, GameObject statusIconGameObject, WarFieldController warFieldController) {
			Unit = unit;
			this.statusIconGameObject = statusIconGameObject;
			this.warFieldController = warFieldController;
			var uiRoot = warFieldController.GetComponentInChildren<UIRoot>();
			uiCamera = uiRoot.GetComponentInChildren<Camera>();
			terrainCollider = warFieldController.TerrainCollider;
			// Downward ray; UpdatePosition sets its origin before each cast.
			ray = new Ray(new Vector3(0.0f, 0.0f, 0.0f), Vector3.down);
			raycastHit = new RaycastHit();

			scale = 1.0f;
			npcUnitStatusController = warFieldController.UIRootController.NPCUnitStatusController;

			// These controllers sit on the unit's own GameObject, and the two icon controllers
			// below sit on the icon object.
			appearanceController = GetComponent<UnitAppearanceController>();
			appearanceController.Initialize(this, warFieldController);

			moveController = GetComponent<UnitMoveController>();
			moveController.Initialize(this, warFieldController);

			attackAnimationController = GetComponent<UnitAttackAnimationController>();
			attackAnimationController.Initialize(this, warFieldController);

			defeatAnimationController = GetComponent<UnitDefeatAnimationController>();
			defeatAnimationController.Initialize(this, warFieldController);

			unitStatusIconAlignmentController = statusIconGameObject.GetComponent<UnitStatusIconAlignmentController>();
			unitStatusIconAlignmentController.Initialize(this, warFieldController);

			unitStatusIconDepthController = statusIconGameObject.GetComponent<UnitStatusIconDepthController>();
			unitStatusIconDepthController.Initialize(this, warFieldController);

			currentStatusAnimationState = StatusAnimationState.Idle;

			// In Unity's legacy Animation, Play stops other clips on the same layer, so paired
			// clips (scale up/down, invert/rewind, show/hide, dim/undim) share a layer and replace
			// each other, while clips on different layers can run at the same time.
			statusIconAnim = statusIconGameObject.GetComponent<Animation>();
			statusIconAnim.wrapMode = WrapMode.Once;
			statusIconAnim["UnitIconAppear"].layer = 0;
			statusIconAnim["UnitIconAppear"].wrapMode = WrapMode.Once;
			statusIconAnim["UnitIconPop"].layer = 1;
			statusIconAnim["UnitIconPop"].wrapMode = WrapMode.Once;

			var statusContent = statusIconGameObject.transform.Find("Content").gameObject;
			statusContentAnim = statusContent.GetComponent<Animation>();
			statusContentAnim.wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconBound"].layer = 0;
			statusContentAnim["UnitIconBound"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconScaleUp"].layer = 1;
			statusContentAnim["UnitIconScaleUp"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconScaleDown"].layer = 1;
			statusContentAnim["UnitIconScaleDown"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconTextColorInvert"].layer = 2;
			statusContentAnim["UnitIconTextColorInvert"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconTextColorRewind"].layer = 2;
			statusContentAnim["UnitIconTextColorRewind"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconAlignmentShow"].layer = 3;
			statusContentAnim["UnitIconAlignmentShow"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconAlignmentHide"].layer = 3;
			statusContentAnim["UnitIconAlignmentHide"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconDim"].layer = 4;
			statusContentAnim["UnitIconDim"].wrapMode = WrapMode.Once;
			statusContentAnim["UnitIconUndim"].layer = 4;
			statusContentAnim["UnitIconUndim"].wrapMode = WrapMode.Once;

			// The "Collider" child of Content holds the trigger controller, the capsule collider
			// and the touch box.
			var statusCollisionControllerTransform = statusContent.transform.Find("Collider");
			statusCollisionController = statusCollisionControllerTransform.GetComponent<UnitStatusCollisionController>();
			statusCollisionController.Initialize(this);
			// The handler is kept in a local variable so the same delegate instance can be removed
			// by the destroy event.
			Action<Collider> onTriggerEnter = (other) => { OnStatusCollisionTriggerEnter(other); };
			statusCollisionController.TriggerEnter += onTriggerEnter;
			destroy += () => statusCollisionController.TriggerEnter -= onTriggerEnter;

			statusCollider = statusCollisionControllerTransform.GetComponent<CapsuleCollider>();
			statusTouchCollider = statusCollisionControllerTransform.GetComponent<BoxCollider>();

			// The sensor is added to the unit's GameObject but hit-tests statusTouchCollider
			// through the UI camera.
			statusDisplacementSensor = this.gameObject.AddComponent<DisplacementSensor>();
			var sensor = statusDisplacementSensor;
			if (sensor != null) {
				sensor.RegionDetection.Collider = statusTouchCollider;
				sensor.RegionDetection.Camera = uiCamera;
				sensor.DisplacementMoveStarted += new NotifyEventHandler<DisplacementInformation>(OnDisplacementMoveStarted);
				sensor.DisplacementMoving += new NotifyEventHandler<DisplacementInformation>(OnDisplacementMoving);
				sensor.DisplacementMoveEnded += new NotifyEventHandler<DisplacementInformation>(OnDisplacementMoveEnded);
				// A cancel from the UI root clears isTapStarted so an interrupted press cannot
				// later fire a tap.
				this.warFieldController.UIRootController.CancelDisplacementInput += OnDisplacementInputCacnel;
				destroy += () => this.warFieldController.UIRootController.CancelDisplacementInput -= OnDisplacementInputCacnel;
			}
			// The icon starts with the trigger capsule on, the touch box and long tap off, and the
			// icon object hidden.
			statusCollider.enabled = true;
			DisableTouchingStatusIcon();
			statusIconGameObject.SetActive(false);
		}

		public void InitializePosition() {
			var areaController = warFieldController.GetAreaControllerByAreaID(Unit.CurrentArea.ID);
			var areaTransform = areaController.transform;
			// Height is forced to 0; the icon's ground height comes from UpdatePosition's raycast
			// instead.
			transform.position = new Vector3(areaTransform.position.x, 0.0f, areaTransform.position.z);
		}

		/// <summary>
		/// Sets the tap action to Select, then returns the appearance coroutine without starting
		/// it, so the caller must run it.
		/// </summary>
		public IEnumerator Appear(Action callback) {
			onTapStatusAction = Select;
			return appearanceController.Appear(callback);
		}

		/// <summary>
		/// Waits until the icon's pulse state is back to Idle, then plays the leave animation.
		/// </summary>
		public IEnumerator LeaveUnit(Action callback) {
			// This loop only ends once PlayStopSelectable finishes and sets Idle, so a selectable
			// pulse that is never stopped keeps the leave animation waiting.
			while (currentStatusAnimationState != StatusAnimationState.Idle) {
				// Waits a frame per pass until the pulse state returns to Idle.
				yield return null;
			}
			yield return StartCoroutine(appearanceController.LeaveUnit(callback));
		}

		public IEnumerator AppearDefendingUnit(Action callback) {
			onTapStatusAction = Select;
			return appearanceController.AppearDefendingUnit(callback);
		}

		public IEnumerator AppearAttackingUnit(Action callback) {
			onTapStatusAction = Select;
			return appearanceController.AppearAttackingUnit(callback);
		}

		public void ChangeStatusIconAlpha(float alpha) {
			appearanceController.ChangeStatusIconAlpha(alpha);
		}

		/// <summary>
		/// Waits one frame after starting the clip before checking whether it is playing, then
		/// waits for the clip to end before calling callback.
		/// </summary>
		public IEnumerator Pop(Action callback) {
			statusIconAnim.Play("UnitIconPop");
			yield return null;
			while (statusIconAnim.IsPlaying("UnitIconPop")) {
				yield return null;
			}
			if (callback != null) {
				callback();
			}
		}

		public IEnumerator ShowTextLabel(Action callback) {
			return appearanceController.ShowTextLabel(callback);
		}

		public void ClearTextLabel() {
			appearanceController.ClearTextLabel();
		}

		public void UpdateLifeText() {
			appearanceController.UpdateLifeText();
		}

		/// <summary>
		/// Selectableにする
		/// </summary>
		public void PlaySelectable() {
			// Brings this icon to the front and shows its label, then clears the labels of every
			// other living unit lined up in the same area, so only this unit's label stays
			// visible.
			unitStatusIconDepthController.ShowStatusIconInFront();
			appearanceController.ShowSkillEffect(null);
			StartCoroutine(ShowTextLabel(null));

			var area = Unit.CurrentArea;
			var alignedUnits = area.GetAlignedUnitsAlive();
			if (alignedUnits.Count > 1) {
				foreach (var unit in alignedUnits) {
					if (unit != Unit) {
						var unitController = warFieldController.GetUnitControllerByUnit(unit);
						unitController.ClearTextLabel();
					}
				}
			}
			onTapStatusAction = Select;
			StartCoroutine(PlaySelectableLoop(true, true));
		}
		/// <summary>
		/// Same as the three-argument overload with withBound set to true.
		/// </summary>
		public void PlaySelectableWithAction(Action onTapAction, bool withScaleUp) {
			onTapStatusAction = onTapAction;
			StartCoroutine(ShowTextLabel(null));
			StartCoroutine(PlaySelectableLoop(withScaleUp, true));
		}
		public void PlaySelectableWithAction(Action onTapAction, bool withScaleUp, bool withBound) {
			onTapStatusAction = onTapAction;
			StartCoroutine(ShowTextLabel(null));
			StartCoroutine(PlaySelectableLoop(withScaleUp, withBound));
		}

		/// <summary>
		/// Resets the tap action to Select and returns the stop coroutine with no callback.
		/// </summary>
		public IEnumerator StopSelectable() {
			onTapStatusAction = Select;
			return StopSelectable(null);
		}

		public IEnumerator StopSelectable(Action callback) {
			// Coroutines cannot be started on an inactive GameObject, so an inactive unit runs the
			// callback at once and skips the animation.
			if (!gameObject.activeInHierarchy) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			onTapStatusAction = Select;
			yield return StartCoroutine(PlayStopSelectable(callback));
		}

		/// <summary>
		/// On the first pass after leaving another state, it hides the halo, optionally scales up
		/// and inverts the text colour. Each pass then replays the bound and waits until the
		/// content clips finish or the state changes. It loops for as long as the state stays
		/// Selectable.
		/// </summary>
		IEnumerator PlaySelectableLoop(bool withScaleUp, bool withBound) {
			while (true) {
				StatusAnimationState lastState = currentStatusAnimationState;
				if (lastState != StatusAnimationState.Selectable) {
					appearanceController.ChangeHaloAlpha(0.0f);
					if (withScaleUp) {
						statusContentAnim.Play("UnitIconScaleUp");
						isScaledUp = true;
					}
					statusContentAnim.Play("UnitIconTextColorInvert");
				}
				currentStatusAnimationState = StatusAnimationState.Selectable;
				if (withBound) {
					statusContentAnim.Play("UnitIconBound");
				}
				// Waits one frame so isPlaying reflects the clips that were just started.
				yield return null;
				while (statusContentAnim.isPlaying && currentStatusAnimationState == StatusAnimationState.Selectable) {
					appearanceController.UpdateHaloAlpha();
					yield return null;
				}
				appearanceController.UpdateHaloAlpha();
				// PlayStopSelectable has set Stopping (or Idle), so this loop ends and leaves the
				// halo to the stop routine.
				if (currentStatusAnimationState != StatusAnimationState.Selectable) {
					yield break;
				}
				// Later passes only replay the bound, so the scale-up happens once per selection.
				withScaleUp = false;
			}
		}

		/// <summary>
		/// Idle calls back at once. Stopping also calls back at once, because another stop is
		/// already running and will finish the job. Selectable moves to Stopping and starts the
		/// return clips.
		/// </summary>
		IEnumerator PlayStopSelectable(Action callback) {
			if (currentStatusAnimationState == StatusAnimationState.Idle) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			if (currentStatusAnimationState == StatusAnimationState.Selectable) {
				currentStatusAnimationState = StatusAnimationState.Stopping;
				appearanceController.ChangeHaloAlpha(1.0f);
				// Crossfades over 0.2 seconds into the stop clip while the scale and colour clips
				// are reversed.
				statusContentAnim.CrossFade("UnitIconStop", 0.2f);
				if (isScaledUp) {
					statusContentAnim.Play("UnitIconScaleDown");
					isScaledUp = false;
				}
				statusContentAnim.Play("UnitIconTextColorRewind");
				yield return null;
			} else if (currentStatusAnimationState == StatusAnimationState.Stopping) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			while (statusContentAnim.isPlaying) {
				// If the state changed during the stop, for example because PlaySelectable set
				// Selectable again, it calls back and leaves without resetting to Idle.
				if (currentStatusAnimationState != StatusAnimationState.Stopping) {
					if (callback != null) {
						callback();
					}
					yield break;
				}
				appearanceController.UpdateHaloAlpha();
				yield return null;
			}

			// Only reached once the content clips have all ended; it stops every content clip and
			// marks the pulse Idle.
			appearanceController.ChangeHaloAlpha(0.0f);
			statusContentAnim.Stop();
			currentStatusAnimationState = StatusAnimationState.Idle;

			if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Along with the unit's long-tap action, it also turns on touch for the enemy marker in
		/// the unit's current area, if there is one.
		/// </summary>
		public void EnableLongTap() {
			onLongTapStatusAction = OnLongTap;

			var enemyMarkerController = warFieldController.GetEnemyMarkerControllerByAreaID(Unit.CurrentArea.ID);
			// Unity's bool conversion is false for a missing or destroyed marker controller.
			if (enemyMarkerController) {
				enemyMarkerController.EnableTouchingMarker();
			}
		}

		public void DisableLongTap() {
			onLongTapStatusAction = null;

			var enemyMarkerController = warFieldController.GetEnemyMarkerControllerByAreaID(Unit.CurrentArea.ID);
			if (enemyMarkerController) {
				enemyMarkerController.DisableTouchingMarker();
			}
		}

		public IEnumerator PlayDim() {
			return appearanceController.PlayDim();
		}

		public IEnumerator PlayUndim() {
			return appearanceController.PlayUndim();
		}

		public void ChangeStatusIconIndex(int index) {
			unitStatusIconDepthController.ChangeStatusIconIndex(index);
		}

		public void ShowStatusIconInFront() {
			unitStatusIconDepthController.ShowStatusIconInFront();
		}

		public IEnumerator Move(Action callback) {
			PrepareMove();
			return moveController.Move(callback);
		}

		public IEnumerator AdvanceAfterBattle(Action callback) {
			PrepareMove();
			return moveController.AdvanceAfterBattle(callback);
		}

		public IEnumerator BackAfterBattle(Action callback) {
			PrepareMove();
			return moveController.BackAfterBattle(callback);
		}

		/// <summary>
		/// Clears the slide offset before any move so the icon follows the body centred rather than
		/// shifted sideways.
		/// </summary>
		void PrepareMove() {
			unitStatusIconAlignmentController.ClearSlideOffset();
		}

		/// <summary>
		/// Casts down from 10 × TerrainScale.y, with a range of 100 × TerrainScale.y. For example,
		/// with TerrainScale.y = 1 and a hit at distance 9.5, the ground is at y 0.5 and the icon
		/// base is 0.5 + 0.1 × 1 = 0.6. On a miss, neither the base nor the icon changes.
		/// </summary>
		public void UpdatePosition() {
			var position = transform.position;
			position.y = 10.0f * warFieldController.TerrainScale.y;
			ray.origin = position;
			var didHit = terrainCollider.Raycast(ray, out raycastHit, 100.0f * warFieldController.TerrainScale.y);
			if (didHit) {
				// Draws the ray for 1 second in the editor's scene view only.
				Debug.DrawLine(ray.origin, ray.origin - new Vector3(0.0f, raycastHit.distance, 0.0f), Color.white, 1.0f);
				var groundPosition = position;
				groundPosition.y -= raycastHit.distance;
				groundPosition.y += statusHeightFromGround * scale;
				statusIconBasePosition = groundPosition;
				UpdateStatusIconPosition(groundPosition);
			}
		}

		public void UpdateStatusIconPosition() {
			UpdateStatusIconPosition(statusIconBasePosition);
		}

		/// <summary>
		/// An inactive icon is skipped, so its position may be stale when it is shown. In follow
		/// mode the current slide offset is added; otherwise the stored function decides the
		/// position.
		/// </summary>
		void UpdateStatusIconPosition(Vector3 basePosition) {
			if (!statusIconGameObject.activeInHierarchy) {
				return;
			}
			if (isStatusIconFollowingBody) {
				statusIconGameObject.transform.localPosition = CalcStatusLocalPosition(basePosition, unitStatusIconAlignmentController.CurrentSlideOffset);
			} else {
				statusIconGameObject.transform.localPosition = calcSatusIconLocalPosition();
			}
		}

		/// <summary>
		/// 横の並びを解除する
		/// </summary>
		public void ClearSlideOffset() {
			unitStatusIconAlignmentController.ClearSlideOffset();
		}

		/// <summary>
		/// 横の並びを行う
		/// </summary>
		/// <returns>The status icons.</returns>
		/// <param name="callback">Callback.</param>
		public IEnumerator AlignStatusIcons(Action callback) {
			return unitStatusIconAlignmentController.Align(callback);
		}

		/// <summary>
		/// 横の並びを行う
		/// </summary>
		/// <returns>The status icons.</returns>
		/// <param name="unitControllers">Unit controllers.</param>
		/// <param name="callback">Callback.</param>
		public IEnumerator AlignStatusIcons(List<UnitController> unitControllers, Action callback) {
			return unitStatusIconAlignmentController.Align(unitControllers, callback);
		}

		/// <summary>
		/// 横の並びを行う
		/// </summary>
		/// <returns>The status icons.</returns>
		/// <param name="callback">Callback.</param>
		/// <param name="slideRate">Slide rate.</param>
		public IEnumerator AlignStatusIcons(Action callback, float? slideRate) {
			return unitStatusIconAlignmentController.Align(callback, slideRate);
		}

		/// <summary>
		/// 横の並びを行う
		/// </summary>
		/// <returns>The status icons.</returns>
		/// <param name="unitControllers">Unit controllers.</param>
		/// <param name="callback">Callback.</param>
		public IEnumerator AlignStatusIcons(List<UnitController> unitControllers, Action callback, float? forcedSlideRate, bool alignLastOne) {
			return unitStatusIconAlignmentController.Align(unitControllers, callback, forcedSlideRate, alignLastOne);
		}

		public IEnumerator PlayStatusIconAlignmentShow(Action callback) {
			return unitStatusIconAlignmentController.PlayAlignmentShow(callback);
		}

		public IEnumerator PlayStatusIconAlignmentHide(Action callback) {
			return unitStatusIconAlignmentController.PlayAlignmentHide(callback);
		}

		public void StopStatusIconAlignmentHide() {
			unitStatusIconAlignmentController.StopAlignmentHide();
		}

		/// <summary>
		/// 横に移動する
		/// </summary>
		/// <returns>The status icon.</returns>
		/// <param name="callback">Callback.</param>
		public IEnumerator SlideStatusIcon(float offsetX, Action callback) {
			return unitStatusIconAlignmentController.Slide(offsetX, callback);
		}

		/// <summary>
		/// Starts the life animation on this unit and returns at once; callback signals when it is
		/// done.
		/// </summary>
		public void ChangeLife(uint startValue, bool withEffect, Action callback) {
			StartCoroutine(PlayLifeChange(startValue, withEffect, callback));
		}

		/// <summary>
		/// With startValue 100, current life 150 and withEffect true, it plays the recovery sound,
		/// waits 0.5 s, updates the text, waits 1.5 s, then one frame, then calls back. If life did
		/// not rise, or withEffect is false, it updates the text and calls back after one frame.
		/// </summary>
		IEnumerator PlayLifeChange(uint startValue, bool withEffect, Action callback) {
			var currentLife = Unit.TotalRemainingLife();

			//ライフに変動がある場合は演出を再生してから、残ライフ表示を数値確定させる
			var playingEffect = false;
			if ((currentLife > startValue) && withEffect) {
				playingEffect = true;
				Singleton<DeALAudio>.Instance.Play("BattleSkillRepairSE", "SkillRecovery");
				yield return new WaitForSeconds(0.5f);
			}

			UpdateLifeText(); //アイコンを変更して表示する
			var isButtonUpdated = true;

			//演出を再生する
			if (playingEffect) {
				// 演出再生させる間隔
				yield return new WaitForSeconds(1.5f);
			}

			while (!isButtonUpdated) {
				yield return null;
			}

			yield return null;

			if (callback != null) {
				callback();
			}
		}

		public void Die(UnitController opponentUnitController, bool advanceAttackingUnit, Action callback) {
			defeatAnimationController.Play(opponentUnitController, advanceAttackingUnit, callback);
		}

		public void StartStatusIconFollowingBody() {
			isStatusIconFollowingBody = true;
			calcSatusIconLocalPosition = null;
		}

		public void StopStatusIconFollowingBody(Func<Vector3> calcSatusIconLocalPosition) {
			isStatusIconFollowingBody = false;
			this.calcSatusIconLocalPosition = calcSatusIconLocalPosition;
		}

		/// <summary>
		/// Attacking and defending units turn off touch and turn on the trigger capsule, so their
		/// icons can collide during the battle approach.
		/// </summary>
		public void ActAsAttackingUnit() {
			statusTouchCollider.enabled = false;
			statusCollider.enabled = true;
		}

		public void ActAsDefendingUnit() {
			statusTouchCollider.enabled = false;
			statusCollider.enabled = true;
		}

		/// <summary>
		/// Touch mode turns the trigger capsule off and enables long tap. DisableTouchingStatusIcon
		/// leaves the capsule as it is.
		/// </summary>
		public void EnableTouchingStatusIcon() {
			statusTouchCollider.enabled = true;
			statusCollider.enabled = false;
			EnableLongTap();
		}

		public void DisableTouchingStatusIcon() {
			statusTouchCollider.enabled = false;
			DisableLongTap();
		}

		/// <summary>
		/// Blends the icon from where it is now to its regular position over 0.3 s with a cubic
		/// ease-out, then switches to follow mode. Each tween update saves the rate and calls
		/// UpdatePosition, which uses the blend function set below, so at rate 0.5 the icon sits
		/// halfway. If it is already following, it calls back at once.
		/// </summary>
		public IEnumerator StartStatusIconFollowingBodyRoutine(Action callback) {
			if (isStatusIconFollowingBody) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			Vector3 startLocalPos = statusIconGameObject.transform.localPosition;
			bool isDone = false;
			float rate = 0.0f;
			Action<float> onUpdate = (val) => {
				rate = val;
				UpdatePosition();
			};
			Action onComplete = () => {
				isDone = true;
			};
			iTween.ValueTo(statusIconGameObject, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"easetype", iTween.EaseType.easeOutCubic,
				"time", 0.3f,
				"onupdate", onUpdate,
				"oncomplete", onComplete
			));
			StopStatusIconFollowingBody(() => {
				// The regular position is worked out again on every update, so the blend target
				// moves with the unit during the tween.
				Vector3 CurrentLocalPos = GetRegularStatusLocalPosition();
				return (startLocalPos * (1.0f - rate)) + (CurrentLocalPos * rate);
			});

			while(!isDone) {
				yield return null;
			}
			// Follow mode only begins once the tween's oncomplete has fired.
			StartStatusIconFollowingBody();

			if (callback != null) {
				callback();
			}
		}

		public void RushForwardWithMomentum(bool withZoom, Action callback) {
			attackAnimationController.Play(withZoom, callback);
		}

		public Vector3 GetRegularStatusLocalPosition() {
			return CalcStatusLocalPosition(statusIconBasePosition, 0.0f);
		}

		/// <summary>
		/// Maps a world point to a main-camera screen point, then to UI-camera world space, then to
		/// the icon parent's local space. It then adds the slide offset in x, raises the point by
		/// half the frame width, and takes z from the depth controller.
		/// </summary>
		Vector3 CalcStatusLocalPosition(Vector3 basePosition, float slideOffset) {
			Vector3 pos = Camera.main.WorldToScreenPoint(basePosition);
			pos = uiCamera.ScreenToWorldPoint(pos);
			var localPosition = statusIconGameObject.transform.parent.InverseTransformPoint(pos);
			localPosition.x += slideOffset;
			localPosition.y += StatusIconFrameWidth * 0.5f;
			localPosition.z = unitStatusIconDepthController.CalcCurrentStatusLocalZ();
			return localPosition;
		}

		Vector2 GetUILabelSize(UILabel uiLabel) {
			// UpdateNGUIText loads this label's font settings into NGUIText's shared state, which
			// CalculatePrintedSize then reads.
			uiLabel.UpdateNGUIText();
			var calculatedSize = NGUIText.CalculatePrintedSize(uiLabel.text);
			return calculatedSize;
		}

		/// <summary>
		/// Reacts only when the other collider carries a status controller belonging to the field's
		/// defending unit. It turns the capsule off so contact is handled once, records the stop
		/// position (kept only if this is the attacking unit) and tells the move controller to
		/// halt.
		/// </summary>
		void OnStatusCollisionTriggerEnter(Collider other) {
			var statusCollisionController = other.GetComponentInChildren<UnitStatusCollisionController>();
			if (statusCollisionController == null) {
				return;
			}

			if (statusCollisionController.Unit != warFieldController.WarField.DefendingUnit) {
				return;
			}

			statusCollider.enabled = false;
			StopPosition = transform.position;
			moveController.StopOnCollide(statusCollisionController);
		}

		/// <summary>
		/// Does nothing while the UI input is locked; otherwise it takes the displacement lock, so
		/// touches elsewhere are ignored while this press runs.
		/// </summary>
		void OnDisplacementMoveStarted(object sender, NotifyEventArgs<DisplacementInformation> args) {
			if (warFieldController.UIRootController.IsInputLocked) {
				return;
			}
			warFieldController.UIRootController.LockDisplacementInput();
			isTapStarted = true;
		}

		/// <summary>
		/// Once a press has lasted tapThresholdTime, it releases the lock and clears isTapStarted,
		/// so the later touch end gives no tap. The long tap only fires if the touch stayed within
		/// tapThresholdDistance. For example, a 0.5 s hold that drifted 10 fires it, while a drift
		/// of 30 fires nothing.
		/// </summary>
		void OnDisplacementMoving(object sender, NotifyEventArgs<DisplacementInformation> args) {
			var touch = args.Notice.TouchInformation;
			if (touch.Time - touch.BeganTime >= tapThresholdTime && isTapStarted) {
				warFieldController.UIRootController.UnlockDisplacementInput();
				isTapStarted = false;
				if (Vector3.Distance(touch.BeganScreenPoint, touch.ScreenPoint) <= tapThresholdDistance) {
					if (onLongTapStatusAction != null) {
						onLongTapStatusAction();
					}
				}
			}
		}

		void OnDisplacementMoveEnded(object sender, NotifyEventArgs<DisplacementInformation> args) {
			var touch = args.Notice.TouchInformation;
			if (touch == null) {
				return;
			}
			// A press that never took the lock, or that already became a long tap, ends here
			// without any effect.
			if (!isTapStarted) {
				return;
			}
			warFieldController.UIRootController.UnlockDisplacementInput();
			isTapStarted = false;
			// The lock is released before these checks, so a cancelled or dragged touch still
			// frees input but does not tap.
			if (touch.TouchStatus != TouchStatus.Ended) {
				return;
			}
			if (Vector3.Distance(touch.BeganScreenPoint, touch.ScreenPoint) > tapThresholdDistance) {
				return;
			}
			OnTap();
		}

		void OnDisplacementInputCacnel() {
			// Clears the flag without unlocking, because the cancel comes from the UI root.
			isTapStarted = false;
		}

		void OnTap() {
			Debug.Log("UnitController:OnTap()");
			// A tap also needs the war field to allow moving to the next battle.
			if (onTapStatusAction != null && warFieldController.WarField.CanTapNextBattle()) {
				onTapStatusAction();
			}
		}

		void Select() {
			Debug.Log("UnitController:Select()");
			if (HudManager.Footer.IsOptionsOpen || HudManager.Filter.IsShown) {
				return;
			}
			// The whole UI input is locked only when the area accepts the selection.
			if (Unit.CurrentArea.Select()) {
				warFieldController.UIRootController.LockInput();
			}
		}

		void OnLongTap() {
			if (HudManager.Footer.IsOptionsOpen || HudManager.Filter.IsShown) {
				return;
			}
			var currentPlayer = warFieldController.WarField.GetCurrentPlayer();
			if (currentPlayer == null) {
				return;
			}
			if (currentPlayer.IsAuto) {
				return;
			}
			if (Unit.Side == WarFieldSide.User) {
				return;
			}
			var units = Unit.CurrentArea.GetOpponentAllUnits(warFieldController.WarField.GetPlayerBySide(WarFieldSide.User));
			if (units.Count < 1) {
				return;
			}

			// Sorts by ascending UnitID, so units[0] has the lowest ID and decides which NPC
			// area's living units the status dialog lists.
			units.Sort((IUnit a, IUnit b) => {
				return a.UnitID - b.UnitID;
			});
				
			// The icon pops first, then the UI buttons hide, and only then is the NPC status
			// dialog configured and shown.
			StartCoroutine(Pop(() => {
				warFieldController.UIRootController.HideButtons(() =>  {
					npcUnitStatusController.HideHudBeforeShow = true;
					npcUnitStatusController.ShowBackgroundOnShow = true;
					npcUnitStatusController.DialogTransitionMode = DialogTransitionMode.Normal;
					npcUnitStatusController.Show(warFieldController.WarField.NPCAreas.GetAreaByID(units[0].CurrentArea.ID).GetUnitsAlive(), null, null);
				});
			}));
		}
	}
}
