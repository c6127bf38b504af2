/*
 * Animates a unit's body from its last area to its current area with iTween, in one of three
 * modes. A normal move may open an attack on the defending unit. An advance after battle is a
 * short straight move. A retreat follows the route back from the current position. Move disables
 * touch on all status icons, realigns the units left behind, and shows the moving unit's skill
 * effect and text, then waits for the tween, effect and text to finish. In an attack, the
 * completion callback goes to the collision path through StopOnCollide rather than being called
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// 部隊の移動を制御するクラス
	/// </summary>
	public class UnitMoveController : GameBehaviour
	{
		enum MoveMode
		{
			Normal,
			AdvanceAfterBattle,
			BackAfterBattle,
		}

		/// <summary>
		/// Maps the main character's attribute ID to the two sound arguments played at the start of
		/// a normal or back move; attributes with no entry play no sound.
		/// </summary>
		private static Dictionary<uint, string[]> moveSoundSettingByAttribute;

		#region フィールド
    	
    	IUnit unit;
		WarFieldController warFieldController;
		UnitController unitController;
    	UnitAppearanceController appearanceController;

		UnitStatusIconJuxtaposeAnimationController
			unitStatusIconJuxtaposeAnimationController;

		/// <summary>
		/// Cleared either by the tween's completion or by StopOnCollide, and read by the wait loop
		/// in Move.
		/// </summary>
		bool isMoving;

		/// <summary>
		/// Set only for an attacking move and consumed once by StopOnCollide.
		/// </summary>
		Action<UnitStatusCollisionController> onCollideOtherUnit;

		#endregion

		#region 初期化

		static UnitMoveController()
		{
			moveSoundSettingByAttribute = new Dictionary<uint, string[]> {
				{ 2, new string[] { "BattleSquadSpearSE", "AppearSpear_Large" } },
				{ 3, new string[] { "BattleSquadHorseSE", "AppearHorse_Large" } },
				{ 4, new string[] { "BattleSquadArcherSE", "AppearArcher_Large" } },
				{ 5, new string[] { "BattleSquadRifleSE", "AppearRifle_Large" } }
			};
		}

		/// <summary>
		/// 初期化を行う
		/// </summary>
		/// <param name="unitController">部隊コントローラ</param>
		/// <param name="warFieldController">戦場コントローラ</param>
		public void Initialize(
			UnitController unitController, WarFieldController warFieldController)
		{
			unit = unitController.Unit;
			this.unitController = unitController;
			this.warFieldController = warFieldController;
			appearanceController =
				unitController.GetComponent<UnitAppearanceController>();
			unitStatusIconJuxtaposeAnimationController = 
				unitController.StatusIcon.GetComponent<UnitStatusIconJuxtaposeAnimationController>();
			isMoving = false;
		}

		#endregion

		#region パブリックメソッド

		/// <summary>
		/// 部隊を移動させる
		/// </summary>
		/// <param name="callback">移動完了時に呼ばれるコールバック</param>
		/// <returns>IEnumerator</returns>
		public System.Collections.IEnumerator Move(Action callback)
		{
			return Move(MoveMode.Normal, callback);
		}

		/// <summary>
		/// 部隊を戦闘後の前進モードで移動させる
		/// </summary>
		/// <param name="callback">移動完了時に呼ばれるコールバック</param>
		/// <returns>IEnumerator</returns>
		public System.Collections.IEnumerator AdvanceAfterBattle(Action callback)
		{
			return Move(MoveMode.AdvanceAfterBattle, callback);
		}

		/// <summary>
		/// 部隊を戦闘後の後退モードで移動させる
		/// </summary>
		/// <param name="callback">移動完了時に呼ばれるコールバック</param>
		/// <returns>IEnumerator</returns>
		public System.Collections.IEnumerator BackAfterBattle(Action callback)
		{
			return Move(MoveMode.BackAfterBattle, callback);
		}

		#endregion

		#region 内部処理

		System.Collections.IEnumerator Move(MoveMode moveMode, Action callback)
		{
			isMoving = true;

			warFieldController.ForEachUnitController(
				(eachUnitController) =>
				{
					eachUnitController.DisableTouchingStatusIcon();
				});
			
			var dstAreaCtrl = warFieldController.
				GetAreaControllerByAreaID(unit.CurrentArea.ID);
			var srcAreaCtrl = warFieldController.
				GetAreaControllerByAreaID(unit.LastArea.ID);

			// The source area loses its side marker as the unit leaves it.
			srcAreaCtrl.UpdateSide(null);

			#region 移動前のエリアにいるユニットを自分に近い順に並び変える

			var lastArea = unit.LastArea;
			// The first remaining unit's controller aligns the icons of all remaining units that
			// are active in the hierarchy. This alignment is not waited on.
			var unitsOnLastArea = lastArea.GetAlignedUnitsAlive();

			if(unitsOnLastArea.Count > 0)
			{
				var lastAreaUnitController =
					warFieldController.
						GetUnitControllerByUnit(unitsOnLastArea[0]);

				var leftUnitControllers = new List<UnitController>();
				unitsOnLastArea.ForEach(unit => {
					var unitController = warFieldController.GetUnitControllerByUnit(unit);
					if(unitController != null &&
						unitController.gameObject.activeInHierarchy) leftUnitControllers.Add(unitController);
				});
				StartCoroutine(lastAreaUnitController.AlignStatusIcons(leftUnitControllers, null));
			}

			#endregion

			#region 移動開始時に棋、エフェクト、説明文を表示する

			unitController.ShowStatusIconInFront();

			bool isSkillEffectShown = false;
			unitController.GetComponent<UnitAppearanceController>().ShowSkillEffect(() => { isSkillEffectShown = true; });

			bool isTextShown = false;
			StartCoroutine(unitController.ShowTextLabel(() => { isTextShown = true; }));

			#endregion

			float moveDuration = 0.8f;
			bool isAttacking = false;

			if(moveMode == MoveMode.Normal)
			{
				// A defending unit on the field turns a normal move into an attack. Alignment
				// stops, and both units take their roles. The defender's icon becomes fully
				// visible and front-most at its regular position, and the other icons on the area
				// fade out.
				var defendingUnit = warFieldController.WarField.DefendingUnit;
				if(defendingUnit != null)
				{
					isAttacking = true;

					warFieldController.StopUnitAlignment();

					var defendingUnitController =
						warFieldController.
							GetUnitControllerByUnit(defendingUnit);
					unitController.ActAsAttackingUnit();
					defendingUnitController.ActAsDefendingUnit();
					defendingUnitController.StopStatusIconAlignmentHide();
					defendingUnitController.ChangeStatusIconAlpha(1.0f);
					defendingUnitController.ShowStatusIconInFront();
					defendingUnitController.ClearSlideOffset();
					defendingUnitController.UpdateStatusIconPosition();

					appearanceController.FadeOutStatusIconOnCurrentArea(
						new HashSet<IUnit>{ defendingUnit, unit });

					onCollideOtherUnit =
						(otherController) =>
						{
							// Passes the caller's callback on, so the juxtapose animation, not
							// Move, completes an attacking move.
							unitStatusIconJuxtaposeAnimationController.Play(unitController, otherController, callback);
						};

					// The HUD and buttons are hidden only when the user side is involved; the
					// dimmer appears after the buttons have hidden.
					if(defendingUnit.Side == WarFieldSide.User || unit.Side == WarFieldSide.User)
					{
						warFieldController.UIRootController.HideHud();
						warFieldController.UIRootController.HideButtons(() =>
						{
							warFieldController.UIRootController.ShowDimmer();
						});
					}
				}
				warFieldController.UnitSetController.HideCurrent();
				StartCoroutine(unitController.StopSelectable());
			}
			else if(moveMode == MoveMode.AdvanceAfterBattle)
			{
				// An advance uses a fixed 0.4 s and is never scaled by route length.
				moveDuration = 0.4f;
			}

			var routeController = dstAreaCtrl.
				GetRouteControllerByConnectedAreaController(srcAreaCtrl);

			List<Vector3> nodes = null;

			var dstAreaPos = dstAreaCtrl.transform.position;
			// The area centre is flattened onto y = 0. It is the end point when there are no route
			// nodes, and for an advance.
			dstAreaPos.y = 0;

			if(moveMode == MoveMode.Normal)
			{
				nodes = routeController.GetNodePositions(dstAreaCtrl);
				if (moveSoundSettingByAttribute.ContainsKey(unit.MainCharacter.AttributeID))
				{
					var soundSetting = moveSoundSettingByAttribute[unit.MainCharacter.AttributeID];
					DeALAudio.Instance.Play(
						soundSetting[0], soundSetting[1]);
				};
			}
			else if(moveMode == MoveMode.AdvanceAfterBattle)
			{
				// An advance goes straight from the current position to the area centre, ignoring
				// the route.
				nodes = new List<Vector3>{ gameObject.transform.position, dstAreaPos };
			}
			else
			{
				// A back move takes the route from wherever the body currently is.
				nodes = routeController.GetNodePositionsFromCurrentPosition(dstAreaCtrl, this.transform.position);
				if (moveSoundSettingByAttribute.ContainsKey(unit.MainCharacter.AttributeID))
				{
					var soundSetting = moveSoundSettingByAttribute[unit.MainCharacter.AttributeID];
					DeALAudio.Instance.Play(
						soundSetting[0], soundSetting[1]);
				};
			}

			if(moveMode == MoveMode.Normal || moveMode == MoveMode.BackAfterBattle)
			{
				// Long routes stretch the 0.8 s base. A length of 7 gives scale 2 and a 1.6 s
				// move, while a length of 3.5 or less keeps 0.8 s.
				float length = routeController.ApproxLength;
				float moveDurationScale = length / 3.5f;
				if(moveDurationScale > 1) moveDuration *= moveDurationScale;
			}

			Action onUpdateMove = () =>
            {
				// Runs on each tween frame and once more after the move ends.
				unitController.UpdatePosition();
			};

			Action onCompleteMove = () =>
			{
				isMoving = false;
			};

			var param = iTween.Hash(new object[] {
				"easetype", iTween.EaseType.easeOutQuart,
				"time", moveDuration,
				"onupdate", onUpdateMove,
				"oncomplete", onCompleteMove });

			// iTween takes a single position for zero or one node, and a path only for two or
			// more.
			if(nodes.Count == 0)
			{
				param["position"] = dstAreaPos;
			}
			else if(nodes.Count == 1)
			{
				param["position"] = nodes[0];
			}
			else
			{
				param["path"] = nodes.ToArray();
			}

			iTween.MoveTo(gameObject, param);

			while(isMoving || !isSkillEffectShown || !isTextShown) yield return null;
			
			isMoving = false;
			unitController.UpdatePosition();

			#region 整列する

			// Attacking moves skip alignment and the callback here; the collision path finishes
			// them.
			if(!isAttacking)
			{
				bool isAligned = false;
				yield return StartCoroutine(unitController.AlignStatusIcons(
						() =>
						{
							isAligned = true;
						}));
				while(!isAligned) yield return null;
			}

			#endregion

			if(!isAttacking && callback != null) callback();
		}

		public void StopOnCollide(UnitStatusCollisionController otherController)
		{
			// Stopping the tween and clearing isMoving lets the wait loop in Move finish.
			iTween.Stop(gameObject);
			isMoving = false;
			// The handler is cleared before it runs, so a second collision does nothing.
			var callback = this.onCollideOtherUnit;
			onCollideOtherUnit = null;
			if(callback != null)
			{
				callback(otherController);
			}
		}

		#endregion
	}
}
