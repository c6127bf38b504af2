/*
 * Starts the on-screen move of the war field's currently moving unit. For a player that is not
 * auto, it disables buttons and clears selection highlights first. The unit then either stays,
 * moves if no live opponent is in its last area, or backs off after battle. Opponents in the last
 * area are then made to appear, and the command waits for that and for the unit's own routine.
 */
using Landetix.GameComponent.NPCWarField.Command;
using Landetix.GameComponent.NPCWarField.Controller;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command {
	public class UnitMovingStartedCommand : CommandBase {
		public UnitMovingStartedCommand() : base() {
		}
		
		public override IEnumerator Execute() {
			Debug.Log("UnitMovingStartedCommand");
			var unit = this.WarField.CurrentMovingUnit;
			// With no moving unit or no controller for it, the command ends without doing
			// anything.
			if (unit == null)
				yield break;
			var uc = WarFieldController.GetUnitControllerByUnit(unit);
			if (uc == null) {
				yield break;
			}
			var player = this.WarField.GetPlayerBySide(unit.Side);
			if (!player.IsAuto) {
				this.WarFieldController.UIRootController.DisableButtons();
				this.WarFieldController.AreaSetController.HideSelectable();
				this.WarFieldController.ForEachAreaController(ac => {
					ac.HideSelectable();
					ac.GetConnectedRouteControllers().ForEach(rc => {
						rc.HideSelectable();
					});
				});
			}
			
			bool isDone = false;
			// Status icons start following the body, and this is not awaited.
			uc.StartCoroutine(uc.StartStatusIconFollowingBodyRoutine(() => { }));
			if (!player.IsAuto) {
				this.WarFieldController.UnitSetController.HideCurrent(null);
				uc.StartCoroutine(uc.StopSelectable());
			}
			// Gathered from the area the unit is leaving, relative to its own side's player.
			var opponentUnits = unit.LastArea.GetOpponentAliveUnits(this.WarField.GetPlayerBySide(unit.Side));
			// Starts as done, so a unit that stays with nothing to realign needs no wait.
			isDone = true;
			if (unit.CurrentArea == unit.LastArea) {
				if (!player.IsAuto) {
					var unitsOnSameArea = unit.CurrentArea.GetUnitsAlive();
					// More than one live unit means at least one other unit shares the area.
					if (unitsOnSameArea.Count > 1) {
						var unitsCanMove = unitsOnSameArea.FindAll(eachUnit => eachUnit != unit && eachUnit.CanMove());
						if (unitsCanMove.Count > 0) {
							isDone = false;
							uc.StartCoroutine(uc.AlignStatusIcons(() => isDone = true));
						}
					}
				}
			} else {
				Debug.Log("OnUnitMovingStarted");
				isDone = false;
				if (opponentUnits.Count == 0) {
					uc.StartCoroutine(uc.Move(() => isDone = true));
				} else {
					uc.StartCoroutine(uc.BackAfterBattle(() => isDone = true));
				}
			}
			if (unit.Side == WarFieldSide.User) {
				//自分側の攻撃の時は相手守備の位置は振り分けられているので相手攻撃の位置を消す
				if (opponentUnits.Count > 0) {
					Debug.Log("UnitMovingStartedCommand:opponentUnits.RemoveAt(0);");
					opponentUnits.RemoveAt(0);
				}
			}
			// For a User-side unit with three opponents, removing the first leaves two controllers
			// to appear.
			if (opponentUnits.Count > 0) {
				Debug.Log("UnitMovingStartedCommand:AppearUnits");
				var opponentUnitControllers = new List<UnitController>();
				opponentUnits.ForEach(opponentUnit => {
					opponentUnitControllers.Add(this.WarFieldController.GetUnitControllerByUnit(opponentUnit));
				});
				bool isAppearingDone = false;
				this.WarFieldController.AppearUnits(opponentUnitControllers, 0, () => isAppearingDone = true);
				while (!isAppearingDone) {
					yield return null;
				}
			}
			while (!isDone) {
				yield return null;
			}
			yield break;
		}
	}
}
