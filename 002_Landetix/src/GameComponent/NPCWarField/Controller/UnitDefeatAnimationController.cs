/*
 * Plays the sequence shown when a unit loses a battle, as a coroutine that Play starts after
 * Initialize has cached the unit, its status icon, its appearance controller and the war field
 * controller. The routine may start the opponent's post-battle advance. It then tints the status
 * icon red and fades it out. When no units opposing the user side remain alive in the area, it
 * also shows a lost-battle cut-in and a flag effect. Each step sets a completion flag that the
 * routine waits on before the final callback runs.
 */
using System;
using System.Collections;

using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// 部隊が敗戦した時のアニメーションを制御するクラス
	/// </summary>
	public class UnitDefeatAnimationController : GameBehaviour {

		#region フィールド

		GameObject statusIconGameObject;

		UnitAppearanceController appearanceController;

		WarFieldController warFieldController;

		IUnit unit;

		#endregion

		#region パブリックメソッド

		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
			unit = unitController.Unit;
			statusIconGameObject = unitController.StatusIcon;
			appearanceController = unitController.GetComponent<UnitAppearanceController>();
			this.warFieldController = warFieldController;
		}

		public void Play(UnitController opponentUnitController, bool advanceAttackingUnit, Action callback)
		{
			StartCoroutine(PlayRoutine(opponentUnitController, advanceAttackingUnit, callback));
		}

		#endregion

		#region 内部処理

		System.Collections.IEnumerator PlayRoutine(UnitController opponentUnitController, bool advanceAttackingUnit, Action callback)
		{
			GameObject cutInPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/CutIn/LostBattle");

			yield return new WaitForSeconds(0.3f);

			// Starts true so the final wait does not block when no advance is started; it is false
			// only while the opponent's advance is running.
			bool isOpponentAdvanced = true;
			bool startStatusIconFollowingBody = false;
			if(opponentUnitController != null)
			{
				// Counts alive units in the defeated unit's area against the player on the
				// opponent's side. If there are none and advanceAttackingUnit is set, the status
				// icon follows the body at the end.
				var others = unit.CurrentArea.GetOpponentAliveUnits(warFieldController.WarField.GetPlayerBySide(opponentUnitController.Unit.Side));
				if(others.Count == 0 && advanceAttackingUnit)
				{
					startStatusIconFollowingBody = true;

					// Only an attacking opponent moves forward; a defending opponent stays put but
					// still gets the icon-follow step.
					if(warFieldController.WarField.AttackingUnit == opponentUnitController.Unit)
					{
						isOpponentAdvanced = false;
						opponentUnitController.StartCoroutine(
							opponentUnitController.AdvanceAfterBattle(
								() => { isOpponentAdvanced = true; }));
					}
				}
			}

			bool isStatusColorChanged = false;
			appearanceController.ChangeStatusIconColor(Color.red, 1 / 60.0f, () =>
			{
				isStatusColorChanged = true;
			});

			while(!isStatusColorChanged)
			{
				yield return null;
			}

			bool isStatusHidden = false;
			// Not waited on here, so the one-second fade runs alongside the cut-in below.
			StartCoroutine(appearanceController.DisappearStatusIcon(() =>
			{
				isStatusHidden = true;
			}, 1.0f));

			{
				var others = unit.CurrentArea.GetOpponentAliveUnits(warFieldController.WarField.GetPlayerBySide(WarFieldSide.User));
				if(others.Count == 0)
				{
					// Parented to the defeated unit's status icon and destroyed once its Play
					// callback fires.
					var cutInGameObject = NGUITools.AddChild(statusIconGameObject, cutInPrefab);
					var cutInController = cutInGameObject.GetComponent<LostBattleCutInController>();
					cutInController.Initialize();
					bool isDone = false;
					cutInController.Play(() =>
					{
						isDone = true;
					});
					while(!isDone) { yield return null; }
					NGUITools.Destroy(cutInGameObject);

					var targetAreaController =
						warFieldController.GetAreaControllerByAreaID(
							warFieldController.WarField.AttackingUnit.CurrentArea.ID);
					
					// When no area controller is found for the attacking unit's area, the flag
					// effect is skipped.
					if(targetAreaController != null) {
						var isPlayingPutFlagEffect = true;
						targetAreaController.PlayPutFlagEffect(() => { isPlayingPutFlagEffect = false; });
							
						while(isPlayingPutFlagEffect) { yield return null; }
					}
				}
			}

			while(!isStatusHidden || !isOpponentAdvanced) yield return null;

			// Runs only after both the fade and any advance have finished; opponentUnitController
			// is non-null whenever this flag is set.
			if(startStatusIconFollowingBody)
			{
				bool isFollowDone = false;
				opponentUnitController.StartCoroutine(
					opponentUnitController.StartStatusIconFollowingBodyRoutine(() => { isFollowDone = true; }));
				while(!isFollowDone) yield return null;
			}

			if(callback != null) callback();
		}

		#endregion
	}
}
