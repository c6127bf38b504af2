/*
 * Restores the board for normal play after a skill has been invoked, then unlocks input. For a
 * manual player it enables or disables buttons by side, clears every selectable highlight, waits
 * until all those hide animations report back, undims units, realigns status icons area by area,
 * and re-highlights the areas and routes the deck's current unit can pick. An auto player gets
 * only its auto menu button back, and only on the user side.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.DeAL;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Controller.SkillEffect;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using UnityEngine;
using TeldaRel;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public class InvokeSkillCommand : PlayerCommandBase
	{
		public override IEnumerator Execute()
		{
			WarFieldController.UIRootController.HideDimmer();
			WarFieldController.UIRootController.StatusBarController.AddWarFieldSkill();
			IPlayer player = WarField.GetCurrentPlayer();
			if (player.IsAuto) {
				if (player.Side == Side.User) {
					WarFieldController.UIRootController.ShowAutoMenuButton();
					WarFieldController.UIRootController.EnableAutoMenuButton();
				}
			} else {
				if (player.Side == Side.User) {
					WarFieldController.UIRootController.EnableButtons();
				} else {
					WarFieldController.UIRootController.DisableButtons();
				}
				WarFieldController.UIRootController.ShowAutoMenuButton();
				WarFieldController.UIRootController.EnableAutoMenuButton();
				WarFieldController.UIRootController.ShowHud();
				WarFieldController.UIRootController.ShowButtons();
				// Each asynchronous hide below adds one to this counter and its callback subtracts
				// one, so the loop that follows waits until every hide has finished.
				var stopSelectableCount = 0;
	
				++stopSelectableCount;
				WarFieldController.UnitSetController.HideCurrent(() => {
					--stopSelectableCount;
				});
				WarFieldController.ForEachUnitController(uc => {
					++stopSelectableCount;
					uc.StartCoroutine(uc.StopSelectable(() => {
						--stopSelectableCount;
					}));
					// Undimming is started but not awaited.
					uc.StartCoroutine(uc.PlayUndim());
				});
	
				++stopSelectableCount;
				WarFieldController.AreaSetController.HideSelectable(() => {
					--stopSelectableCount;
				});
				WarFieldController.ForEachAreaController(ac => {
					++stopSelectableCount;
					ac.HideSelectable(() => {
						--stopSelectableCount;
					});
				});
				while (stopSelectableCount > 0) {
					yield return null;
				}
				
				// Only units of the current player's side that can move are grouped by area ID,
				// but touch on status icons is re-enabled for every unit.
				var unitsByAreaID = new Dictionary<uint, List<IUnit>>();
				WarFieldController.ForEachUnitController(uc => {
					var unit = uc.Unit;
					if (unit.Side == player.Side && unit.CanMove()) {
						if (!unitsByAreaID.ContainsKey(unit.CurrentArea.ID)) {
							unitsByAreaID.Add(unit.CurrentArea.ID, new List<IUnit>());
						}
						unitsByAreaID[unit.CurrentArea.ID].Add(unit);
					}
					uc.EnableTouchingStatusIcon();
				});
				var aligningCount = 0;
				// One alignment per area is started, through the controller of the first unit
				// listed there, and the loop below waits for all of them.
				foreach (var unitsOnSameArea in unitsByAreaID.Values) {
					if (unitsOnSameArea.Count > 0) {
						var uc = WarFieldController.GetUnitControllerByUnit(unitsOnSameArea[0]);
						++aligningCount;
						uc.StartCoroutine(uc.AlignStatusIcons(() => {
							--aligningCount;
						}));
					}
				}
				while (aligningCount > 0) {
					yield return null;
				}

				var currentUnit = player.Deck.CurrentUnit;
				if (currentUnit != null) {
					WarFieldController.AreaSetController.ShowSelectable();
					var areas = currentUnit.GetCurrentSelectableAreas();
					var currentArea = currentUnit.CurrentArea;
					areas.ForEach(area => {
						var ac = WarFieldController.GetAreaControllerByAreaID(area.ID);
						ac.ShowSelectable();
						// Routes are highlighted only from the area the unit already stands on.
						if (area == currentArea) {
							ac.GetConnectedRouteControllers().ForEach(rc => {
								rc.ShowSelectable();
							});
						}
					});
					WarFieldController.UnitSetController.ShowCurrent();
	
					var uc = WarFieldController.GetUnitControllerByUnit(currentUnit);
					uc.PlaySelectable();
				}
			}
			// Reached from both branches, so input and displacement input are unlocked for auto
			// players too.
			WarFieldController.UIRootController.UnlockInput();
			WarFieldController.UIRootController.UnlockDisplacementInput();
		}
	}
}
