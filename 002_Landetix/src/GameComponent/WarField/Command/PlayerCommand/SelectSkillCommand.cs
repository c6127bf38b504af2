/*
 * Puts the board into target selection for the player's current skill effect. It hides the skill
 * panel and all selectable highlights, waits until every hide reports done, builds the effect's
 * controller, and shows the target dialog. It then gathers target units, target areas or affected
 * units, depending on what the skill needs, and dims everything else. Each tap action selects a
 * target, runs the effect controller's pre-invoke step, hides the dialog and invokes the skill.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Controller.SkillEffect;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public class SelectSkillCommand : PlayerCommandBase
	{
		public override System.Collections.IEnumerator Execute()
		{
			IPlayer player = WarField.GetCurrentPlayer();
			// Nothing happens without both a current skill effect and a current unit.
			if (player.CurrentSkillEffect == null) {
				yield break;
			}
			var currentUnit = player.Deck.CurrentUnit;
			if (currentUnit == null) {
				yield break;
			}
			
			var isSkillPanelHiding = true;
			var skillPanelController = WarFieldController.UIRootController.SkillPanelController;
			skillPanelController.HideBackgroundOnHide = true;
			skillPanelController.ShowHudAfterHide = false;
			skillPanelController.ShowFooterAfterHide = false;
			skillPanelController.DialogTransitionMode = DialogTransitionMode.Normal;
			skillPanelController.Hide(() => {
				isSkillPanelHiding = false;
			});
			WarFieldController.UIRootController.DisableButtons();
			WarFieldController.UIRootController.DisableAutoMenuButton();
			
			// Counts outstanding hide animations; each increment is paired with a decrement in its
			// callback, and the wait below also covers the skill panel.
			var stopSelectableCount = 0;
			
			++stopSelectableCount;
			WarFieldController.AreaSetController.HideSelectable(() => {
				--stopSelectableCount;
			});
			WarFieldController.ForEachAreaController(ac => {
				++stopSelectableCount;
				ac.HideSelectable(() => {
					--stopSelectableCount;
				});
				ac.GetConnectedRouteControllers().ForEach(rc => {
					rc.HideSelectable();
				});
			});

			++stopSelectableCount;
			WarFieldController.UnitSetController.HideCurrent(() => {
				--stopSelectableCount;
			});
			var cuc = WarFieldController.GetUnitControllerByUnit(currentUnit);
			++stopSelectableCount;
			cuc.StartCoroutine(cuc.StopSelectable(() => {
				--stopSelectableCount;
			}));
			
			while (stopSelectableCount > 0 || isSkillPanelHiding) {
				yield return null;
			}
			
			var skillEffectControllerFactory = new SkillEffectControllerFactory(WarFieldController);
			var skillEffectController = skillEffectControllerFactory.CreateSkillEffect(player.CurrentSkillEffect);
			
			var isDone = false;
			var skillEffect = player.CurrentSkillEffect;
			var skillTargetUnitDialogController = WarFieldController.UIRootController.SkillTargetUnitDialogController;
			skillTargetUnitDialogController.ShowBackgroundOnShow = false;
			skillTargetUnitDialogController.HideHudBeforeShow = false;
			skillTargetUnitDialogController.HideFooterBeforeShow = false;
			skillTargetUnitDialogController.Show(() => {
				isDone = true;
			});
			while (!isDone) {
				yield return null;
			}
			
			// Groups every unit, of any side, by the ID of the area it stands on.
			var unitsByAreaID = new Dictionary<uint, List<IUnit>>();
			WarFieldController.ForEachUnitController(uc => {
				var unit = uc.Unit;
				if (!unitsByAreaID.ContainsKey(unit.CurrentArea.ID)) {
					unitsByAreaID.Add(unit.CurrentArea.ID, new List<IUnit>());
				}
				unitsByAreaID[unit.CurrentArea.ID].Add(unit);
			});
			
			var targetUnitSet = new HashSet<IUnit>();
			var targetAreaSet = new HashSet<IArea>();
			var effectedUnitSet = new HashSet<IUnit>();
			if (skillEffect.RequiresTargetUnit()) {
				var targetUnits = skillEffect.GetSelectableTargetUnit();
				targetUnits.ForEach(eachUnit => {
					targetUnitSet.Add(eachUnit);
				});
			} else if (skillEffect.RequiresTargetArea()) {
				var targetUnitsByArea = skillEffect.GetSelectableTargetArea();
				foreach (var areaAndTargetUnits in targetUnitsByArea) {
					targetAreaSet.Add(areaAndTargetUnits.Key);
					areaAndTargetUnits.Value.ForEach(eachUnit => {
						targetUnitSet.Add(eachUnit);
					});
				}
			} else {
				// When no target is needed, the effect's own affected units are used, or the
				// deck's units on any area if it has none. These stay undimmed but get no tap
				// action.
				var effectedUnits = skillEffect.EffectedUnits ?? player.Deck.UnitsOnAnyArea();
				effectedUnits.ForEach(eachUnit => {
					effectedUnitSet.Add(eachUnit);
				});
			}
			
			if (skillEffect.RequiresTargetUnit()) {
				var aliginingCount = 0;
				foreach (var areaIDUnitsPair in unitsByAreaID) {
					var units = areaIDUnitsPair.Value;
					// Only the first unit listed in each area decides whether the area counts as
					// user side. The area then qualifies when any of its units is a selectable
					// target.
					var unit = units[0];
					if(unit.Side == Side.User){
						var targetUnitsOnArea = units.FindAll(u => targetUnitSet.Contains(u));
						if (targetUnitsOnArea.Count > 0) {
							++aliginingCount;
							var uc = WarFieldController.GetUnitControllerByUnit(unit);
							uc.StartCoroutine(uc.AlignStatusIcons(() => {
								--aliginingCount;
							}));
						}
					}
				}
				while (aliginingCount > 0) {
					yield return null;
				}
			}
			
			var onSelectTarget = new System.Action(() => {
				// Runs only after a successful selection. If input is already locked the tap stops
				// here; otherwise input is locked first, so a second tap cannot start another
				// pre-invoke while this one is running.
				if (!WarFieldController.UIRootController.IsInputLocked) {
					WarFieldController.UIRootController.LockInput();
					skillEffectController.PreInvoke(() => {
						skillTargetUnitDialogController.Hide(() => {
							// Displacement input is locked only when InvokeSkill reports success.
							if (player.InvokeSkill()) {
								WarFieldController.UIRootController.LockDisplacementInput();
							}
						});
					});
				}
			});
			System.Func<IUnit, System.Action> getOnTapUnit = null;
			System.Func<IArea, System.Action> getOnTapArea = null;
			if (skillEffect.RequiresTargetUnit()) {
				getOnTapUnit = unit => {
					return new System.Action(() => {
						if (skillEffect.SelectTargetUnit(unit)) {
							onSelectTarget();
						}
					});
				};
			} else if (skillEffect.RequiresTargetArea()) {
				// In area mode, tapping a unit selects the area it stands on.
				getOnTapUnit = unit => {
					return new System.Action(() => {
						if (skillEffect.SelectTargetArea(unit.CurrentArea)) {
							onSelectTarget();
						}
					});
				};
				getOnTapArea = area => {
					return new System.Action(() => {
						if (skillEffect.SelectTargetArea(area)) {
							onSelectTarget();
						}
					});
				};
			}
			// getOnTapUnit is called only for units in targetUnitSet, which stays empty when no
			// target is required. getOnTapArea is called only for areas in targetAreaSet, which is
			// filled only in area mode. So neither null delegate is ever invoked.
			WarFieldController.ForEachUnitController(uc => {
				if (uc.gameObject.activeInHierarchy) {
					var unit = uc.Unit;
					if (targetUnitSet.Contains(unit)) {
						uc.ShowStatusIconInFront();
						uc.PlaySelectableWithAction(getOnTapUnit(unit), false);
					} else if (!effectedUnitSet.Contains(unit)) {
						// Units that are neither targets nor affected are dimmed and lose status
						// icon touch; inactive controllers are skipped.
						uc.StartCoroutine(uc.PlayDim());
						uc.DisableTouchingStatusIcon();
					}
				}
			});
			if (targetAreaSet.Count > 0) {
				WarFieldController.AreaSetController.ShowSelectable();
			}
			foreach (var targetArea in targetAreaSet) {
				var ac = WarFieldController.GetAreaControllerByAreaID(targetArea.ID);
				ac.ShowSelectableWithAction(getOnTapArea(targetArea));
			}
		}
	}
}
