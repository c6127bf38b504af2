/*
 * Freezes the war field, lays the given units' status icons out in a ring and lets the player pick
 * one to open its status view. Show stores the units and stops alignment, then the base Show runs
 * PlayShow. PlayShow disables buttons, stops every selectable highlight, dims units not in the
 * list, and waits for all of that plus the fade-in and ring layout before making the listed units
 * selectable. Picking a unit opens the status view with Finish as its close callback, while
 * closing directly calls Finish after hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
public class UnitSelectorController : FullScreenDialogController {
	private Animation anim;

	private Model.IWarField warField;
	private WarFieldController warFieldController;
	private UnitStatusController unitStatusController;

	/// <summary>
	/// Must be set through Show before PlayShow runs; Finish uses its first entry to realign icons.
	/// </summary>
	private List<Model.IUnit> units;

	protected override void Start() {
		base.Start();

		var closeButtonController = transform.Find("CloseButton").gameObject.GetComponentInChildren<ButtonController>();
		closeButtonController.Click += OnClickClose;
		destroy += () => {
			closeButtonController.Click -= OnClickClose;
		};

		anim = GetComponentInChildren<Animation>();
	}

	public void Initialize(WarFieldController warFieldController) {
		warField = warFieldController.WarField;
		this.warFieldController = warFieldController;
		unitStatusController = warFieldController.UIRootController.UnitStatusController;
	}

	public override void Back() {
		OnClickClose();
	}

	private void OnClickClose() {
		if (UIRootController.IsInputLocked) {
			return;
		}

		HideBackgroundOnHide = false;
		ShowHudAfterHide = true;
		ShowFooterAfterHide = true;

		Hide(Finish);
	}

	public void Show(List<Model.IUnit> units, System.Action callback) {
		warFieldController.StopUnitAlignment();

		this.units = units;
		Show(callback);
	}

	protected override IEnumerator PlayShow() {
		warFieldController.UIRootController.DisableButtons();
		warFieldController.UIRootController.DisableAutoMenuButton();

		// Each asynchronous stop increments this before starting and decrements it in its
		// callback, so the wait below holds until it is zero even when a callback fires
		// immediately.
		int stopCount = 0;

		// StopUnitAlignment で戻ってくるので、即座に処理しても Current が停止したか分からない
		// よって、カウントを増やしておく
		stopCount++;
		warFieldController.UnitSetController.HideCurrent(() => { stopCount--; });

		warFieldController.ForEachUnitController((uc) => {
			stopCount++;
			uc.StartCoroutine(uc.StopSelectable(() => { stopCount--; }));
			uc.DisableLongTap();
		});

		stopCount++;
		warFieldController.AreaSetController.HideSelectable(() => { stopCount--; });

		warFieldController.ForEachAreaController((ac) => {
			stopCount++;
			ac.HideSelectable(() => { stopCount--; });
			ac.GetConnectedRouteControllers().ForEach((rc) => {
				rc.HideSelectable();
			});
		});

		var targetUnitControllerSet = new HashSet<UnitController>();
		units.ForEach((unit) => {
			var unitController = warFieldController.GetUnitControllerByUnit(unit);
			targetUnitControllerSet.Add(unitController);
		});

		// Filled in ForEachUnitController order, so ring positions follow that order rather than
		// the order of units.
		var targetUnitControllers = new List<UnitController>();
		warFieldController.ForEachUnitController((uc) => {
			if (targetUnitControllerSet.Contains(uc)) {
				targetUnitControllers.Add(uc);
			} else {
				uc.DisableTouchingStatusIcon();
				uc.StartCoroutine(uc.PlayDim());
			}
		});

		targetUnitControllers.ForEach((uc) => {
			uc.ShowStatusIconInFront();
		});

		var aligning = true;
		AlignUnitStatusIconsCircularly(targetUnitControllers, () => {
			aligning = false;
		});

		anim.Play("ModalFadeIn");
		RemoveOffset();

		UIWidget.alpha = 0f;
		yield return null;

		while (anim.isPlaying || stopCount > 0 || aligning) {
			UIWidget.alpha = AlphaAnimationHelper.Value;
			yield return null;
		}
		UIWidget.alpha = AlphaAnimationHelper.Value;

		warFieldController.UnitSetController.ShowCurrent();

		targetUnitControllers.ForEach((uc) => {
			uc.PlaySelectableWithAction(() => {
				SelectUnit(uc);
			}, false, false);
		});
	}

	protected override IEnumerator PlayHide() {
		anim.Play("ModalFadeOut");
		yield return null;
		while (anim.isPlaying) {
			UIWidget.alpha = AlphaAnimationHelper.Value;
			yield return null;
		}
		UIWidget.alpha = 0f;
		ResetOffset();
	}

	/// <summary>
	/// Ignored while input is locked; otherwise input is locked so a second tap cannot pick another
	/// unit, and HUD and footer stay hidden because the status view opens next.
	/// </summary>
	private void SelectUnit(UnitController unitController) {
		if (UIRootController.IsInputLocked) {
			return;
		}

		UIRootController.LockInput();

		unitController.StartCoroutine(unitController.Pop());
		HideBackgroundOnHide = false;
		ShowHudAfterHide = false;
		ShowFooterAfterHide = false;
		Hide(() => {
			unitStatusController.HideHudBeforeShow = false;
			unitStatusController.HideFooterBeforeShow = false;
			unitStatusController.ShowBackgroundOnShow = true;
			unitStatusController.Show(unitController.Unit, Finish, null);
		});
	}

	/// <summary>
	/// Also runs when the status view opened by SelectUnit is closed.
	/// </summary>
	private void Finish() {
		warFieldController.UIRootController.LockInput();

		if (units != null && units.Count > 0) {
			var unitController = warFieldController.GetUnitControllerByUnit(units[0]);
			unitController.StartCoroutine(unitController.AlignStatusIcons(null));
		}

		warFieldController.StartUnitAlignment();

		warField.RestartUnitAction();

		warFieldController.ForEachUnitController((uc) => {
			uc.StartCoroutine(uc.StopSelectable());
			uc.EnableLongTap();
			uc.StartCoroutine(uc.PlayUndim());
		});
	}

	private void AlignUnitStatusIconsCircularly(List<UnitController> unitControllers, System.Action callback) {
		StartCoroutine(AlignUnitStatusIconsCircularlyRoutine(unitControllers, callback));
	}

	/// <summary>
	/// Places N icons on a regular polygon around the first controller's regular status position,
	/// with radius r / sin(π/N) so neighbours touch, clamped to 1.1–2.4 icon radii. Example with a
	/// 100-wide frame (r = 50): N = 3 gives 57.7, N = 6 gives 100, N = 2 gives 50, which is raised
	/// to 55.
	/// </summary>
	private IEnumerator AlignUnitStatusIconsCircularlyRoutine(List<UnitController> unitControllers, System.Action callback) {
		int waitCount = 0;

		var centerPosition = unitControllers[0].GetRegularStatusLocalPosition();
		var iconRadius = unitControllers[0].StatusIconFrameWidth * 0.5f;

		var q = Quaternion.identity;
		// With two icons the start direction is turned from up to the right, so the pair sits side
		// by side; each later icon steps −theta about Z.
		if (unitControllers.Count == 2) {
			q = Quaternion.AngleAxis(-90f, Vector3.forward) * q;
		}

		var polygonalNumber = unitControllers.Count;
		var theta = 360f / polygonalNumber;
		var circleRadius = iconRadius / Mathf.Sin(Mathf.PI / polygonalNumber);
		circleRadius = Mathf.Clamp(circleRadius, iconRadius * 1.1f, iconRadius * 2.4f);

		var targetLocalPositions = new List<Vector3>();
		for (int i = 0; i < polygonalNumber; i ++) {
			var direction = q * Vector3.up;
			var targetLocalPosition = centerPosition + direction * circleRadius;

			targetLocalPositions.Add(targetLocalPosition);
			q = Quaternion.AngleAxis(-theta, Vector3.forward) * q;
		}

		for (int i = 0; i < polygonalNumber; i ++) {
			var target = unitControllers[i];
			var targetLocalPosition = targetLocalPositions[i];
			waitCount++;
			System.Action onComplete = () => { waitCount--; };

			iTween.MoveTo(target.StatusIcon, iTween.Hash(
				"position", targetLocalPosition,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutBack,
				"time", 0.3f,
				"oncomplete", onComplete
			));
		}

		// Each tween's oncomplete decrements waitCount, so the callback fires once every icon has
		// landed.
		while (waitCount > 0) {
			yield return null;
		}

		if (callback != null) {
			callback();
		}

		yield break;
	}
}
}
