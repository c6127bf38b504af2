/*
 * Moves a unit's body from its last area to its current area, then waits for the tween, the skill
 * effect and the text label before reporting completion. Three entry points pick a mode, and all
 * of them run one shared Move coroutine. That coroutine frees every unit's icon from touching,
 * realigns the icons left behind and, on a normal move, plays a move sound. A normal move while
 * the field has a defending unit becomes an attack, and its completion comes through StopOnCollide
 * instead of the end of Move. Initialize must run before any move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Controller {
public class UnitMoveController : GameBehaviour {
	/// <summary>
	/// Normal follows the route and may attack; AdvanceAfterBattle goes straight to the area
	/// centre; BackAfterBattle follows the route from the body's current position.
	/// </summary>
	enum MoveMode {
		Normal,
		AdvanceAfterBattle,
		BackAfterBattle,
	}

	/// <summary>
	/// Keyed by the main character's AttributeID; IDs without an entry play no sound on a normal
	/// move.
	/// </summary>
	private static Dictionary<uint, string[]> moveSoundSettingByAttribute;

	private IUnit unit;
	private WarFieldController warFieldController;
	private UnitController unitController;
	private UnitAppearanceController appearanceController;
	private UnitStatusIconJuxtaposeAnimationController unitStatusIconJuxtaposeAnimationController;

	private bool isMoving;
	/// <summary>
	/// Set only for an attack and cleared before it is invoked, so it fires at most once.
	/// </summary>
	private System.Action<UnitStatusCollisionController> onCollideOtherUnit;

	static UnitMoveController() {
		moveSoundSettingByAttribute = new Dictionary<uint, string[]>() {
			{ 2, new []{ "BattleSquadSpearSE", "AppearSpear_Large" } },
			{ 3, new []{ "BattleSquadHorseSE", "AppearHorse_Large" } },
			{ 4, new []{ "BattleSquadArcherSE", "AppearArcher_Large" } },
			{ 5, new []{ "BattleSquadRifleSE", "AppearRifle_Large" } },
		};
	}

	public void Initialize(UnitController unitController, WarFieldController warFieldController) {
		unit = unitController.Unit;
		this.unitController = unitController;
		this.warFieldController = warFieldController;
		appearanceController = unitController.GetComponent<UnitAppearanceController>();
		unitStatusIconJuxtaposeAnimationController = unitController.StatusIcon.GetComponent<UnitStatusIconJuxtaposeAnimationController>();
		isMoving = false;
	}

	public IEnumerator Move(System.Action callback) {
		return Move(MoveMode.Normal, callback);
	}

	public IEnumerator AdvanceAfterBattle(System.Action callback) {
		return Move(MoveMode.AdvanceAfterBattle, callback);
	}

	public IEnumerator BackAfterBattle(System.Action callback) {
		return Move(MoveMode.BackAfterBattle, callback);
	}

	private IEnumerator Move(MoveMode moveMode, System.Action callback) {
		isMoving = true;

		this.warFieldController.ForEachUnitController((eachUnitController) => {
			eachUnitController.DisableTouchingStatusIcon();
		});

		var dstAreaCtrl = warFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);
		var srcAreaCtrl = warFieldController.GetAreaControllerByAreaID(unit.LastArea.ID);

		srcAreaCtrl.UpdateSide(1f / 30f, null);

		// Not awaited, so the special-area icon may still be animating when Move ends.
		StartCoroutine(GoAwaySpecialArea());

		var lastArea = unit.LastArea;
		var unitsOnLastArea = lastArea.GetAlignedUnitsAlive();
		// Realigns the icons of living units still on the area just left, keeping only controllers
		// that exist and are active.
		if (unitsOnLastArea.Count > 0) {
			var lastAreaUnitController = warFieldController.GetUnitControllerByUnit(unitsOnLastArea[0]);
			var leftUnitControllers = new List<UnitController>();
			unitsOnLastArea.ForEach((unit) => {
				var otherController = warFieldController.GetUnitControllerByUnit(unit);
				if (otherController != null && otherController.gameObject.activeInHierarchy) {
					leftUnitControllers.Add(otherController);
				}
			});
			StartCoroutine(lastAreaUnitController.AlignStatusIcons(leftUnitControllers, null));
		}

		unitController.ShowStatusIconInFront();

		bool isSkillEffectShown = false;
		this.unitController.GetComponent<UnitAppearanceController>().ShowSkillEffect(() => {
			isSkillEffectShown = true;
		});

		bool isTextShown = false;
		StartCoroutine(unitController.ShowTextLabel(() => {
			isTextShown = true;
		}));

		// Seconds at 30 frames per second: 16 frames normally, 8 for an advance.
		var moveDuration = 16f / 30f;
		var isAttacking = false;
		if (moveMode == MoveMode.Normal) {
			var defendingUnit = warFieldController.WarField.DefendingUnit;
			if (defendingUnit != null) {
				isAttacking = true;

				warFieldController.StopUnitAlignment();

				var defendingUnitController = warFieldController.GetUnitControllerByUnit(defendingUnit);
				unitController.ActAsAttackingUnit();
				defendingUnitController.ActAsDefendingUnit();
				defendingUnitController.StopStatusIconAlignmentHide();
				defendingUnitController.ChangeStatusIconAlpha(1f);
				defendingUnitController.ShowStatusIconInFront();
				defendingUnitController.ClearSlideOffset();
				defendingUnitController.UpdateStatusIconPosition();

				appearanceController.FadeOutStatusIconOnCurrentArea(new HashSet<IUnit>(){ defendingUnit, unit });

				// During an attack the callback goes to the juxtapose animation, because the final
				// block of Move is skipped when isAttacking is set.
				onCollideOtherUnit = (otherController) => {
					unitStatusIconJuxtaposeAnimationController.Play(unitController, otherController, callback);
				};

				var warField = warFieldController.WarField;
				// Battle is skipped only if both players enable skipping, unless a main unit
				// attacks a user-side defender or a user-side unit attacks a main unit. Example:
				// both players allow skipping but the defender is the user's main unit, so
				// skipBattle ends false and the HUD and buttons are hidden.
				var skipBattle = true;
				if (!warField.GetPlayerBySide(defendingUnit.Side).SkipBattleEnabled || !warField.GetPlayerBySide(unit.Side).SkipBattleEnabled) {
					skipBattle = false;
				}
				if (unit.IsMainUnit && defendingUnit.Side == Side.User) {
					skipBattle = false;
				}
				if (defendingUnit.IsMainUnit && unit.Side == Side.User) {
					skipBattle = false;
				}
				if (!skipBattle) {
					var uiRootController = warFieldController.UIRootController;
					uiRootController.HideHud();
					uiRootController.HideButtons(() => { uiRootController.ShowDimmer(); });
				}
			}

			warFieldController.UnitSetController.HideCurrent();
			StartCoroutine(unitController.StopSelectable());
		} else if (moveMode == MoveMode.AdvanceAfterBattle) {
			moveDuration = 8f / 30f;
		}

		var routeController = dstAreaCtrl.GetRouteControllerByConnectedAreaController(srcAreaCtrl);
		List<Vector3> nodes = null;
		var dstAreaPos = dstAreaCtrl.transform.position;
		dstAreaPos.y = 0f;

		if (moveMode == MoveMode.Normal) {
			nodes = routeController.GetNodePositions(dstAreaCtrl);

			{
				string[] soundSetting;
				if (moveSoundSettingByAttribute.ContainsKey(unit.MainCharacter.AttributeID)) {
					soundSetting = moveSoundSettingByAttribute[unit.MainCharacter.AttributeID];
					TeldaRel.Singleton<Common.Sound.DeALAudio>.Instance.Play(soundSetting[0], soundSetting[1]);
				}
			}
		} else if (moveMode == MoveMode.AdvanceAfterBattle) {
			// A straight line from the body to the destination centre at y = 0.
			nodes = new List<Vector3>(){gameObject.transform.position, dstAreaPos};
		} else {
			nodes = routeController.GetNodePositionsFromCurrentPosition(dstAreaCtrl, this.transform.position);
		}

		// Routes up to 3.5 long keep the base time; longer ones scale it linearly. Example:
		// ApproxLength 7 gives scale 2, so a normal move lasts 32/30 s; length 2 gives 0.57, which
		// is ignored.
		if (moveMode == MoveMode.Normal || moveMode == MoveMode.BackAfterBattle) {
			var length = routeController.ApproxLength;
			var moveDurationScale = length / 3.5f; // 3.5 is basis value
			if (moveDurationScale > 1f) {
				moveDuration *= moveDurationScale;
			}
		}

		System.Action onUpdateMove = () => {
			unitController.UpdatePosition();
		};
		System.Action onCompleteMove = () => {
			isMoving = false;
		};
		var param = iTween.Hash("easetype", iTween.EaseType.easeOutQuart,
								"time", moveDuration,
								"onupdate", onUpdateMove,
								"oncomplete", onCompleteMove);
		// iTween takes a single position for zero or one node and a path for two or more; with no
		// nodes the body goes to the destination centre.
		if (nodes.Count == 0) {
			param["position"] = dstAreaPos;
		} else if (nodes.Count == 1) {
			param["position"] = nodes[0];
		} else {
			param["path"] = nodes.ToArray();
		}

		iTween.MoveTo(gameObject, param);

		// A collision that stops the tween also ends this wait, through StopOnCollide clearing
		// isMoving.
		while (isMoving || !isSkillEffectShown || !isTextShown) {
			yield return null;
		}

		isMoving = false;
		unitController.UpdatePosition();

		if (!isAttacking) {
			var isAligned = false;
			yield return StartCoroutine(unitController.AlignStatusIcons(() => {
				isAligned = true;
			}));

			while (!isAligned) {
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}
	}

	/// <summary>
	/// Re-shows the special-area icon on the area just left when its SpecialAreaType is nonzero and
	/// no living units remain, adding and initializing a SpecialAreaController on first use.
	/// </summary>
	private IEnumerator GoAwaySpecialArea() {
		var lastArea = unit.LastArea;
		var currentUnits = lastArea.GetUnitsAlive();
		if (lastArea.SpecialAreaType != 0 && currentUnits.Count == 0) {
			var lastAreaCtrl = warFieldController.GetAreaControllerByAreaID(lastArea.ID);
			var specialAreaController = lastAreaCtrl.GetComponent<SpecialAreaController>();
			if (specialAreaController == null) {
				specialAreaController = lastAreaCtrl.gameObject.AddComponent<SpecialAreaController>();
				specialAreaController.Initialize(lastAreaCtrl, warFieldController.UIRootController);
			}

			bool waiting = true;
			specialAreaController.IncreaseIcon(() => {
				waiting = false;
			});

			while (waiting) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Stopping the tween keeps onCompleteMove from running, so isMoving is cleared here to release
	/// Move's wait loop.
	/// </summary>
	public void StopOnCollide(UnitStatusCollisionController otherController) {
		iTween.Stop(gameObject);
		isMoving = false;
		var onCollide = onCollideOtherUnit;
		onCollideOtherUnit = null;
		if (onCollide != null) {
			onCollide(otherController);
		}
	}
}
}
