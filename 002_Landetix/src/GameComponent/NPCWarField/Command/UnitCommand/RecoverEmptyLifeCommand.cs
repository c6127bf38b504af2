/*
 * Brings a recovered unit back onto the field as a coroutine. It starts hiding the recover button
 * and reactivates the unit's object. If the current player's deck has a current unit, it hides all
 * selection highlights and waits for them. It then plays the unit's appear animation, realigns
 * status icons when no live opponent shares its area, and waits for the button hide last. Each
 * async step reports back through a callback that sets a flag or changes a counter, and the
 * coroutine polls these once per frame.
 */
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.WarField.Model;
using System.Collections;

namespace Landetix.GameComponent.NPCWarField.Command.UnitCommand {
	public class RecoverEmptyLifeCommand : UnitCommandBase {
		public RecoverEmptyLifeCommand() : base() {
		}
		public override IEnumerator Execute() {
			var recoveredUnit = this.Unit;
			// Cleared by the hide callback but only awaited at the end, so the button hides while
			// the remaining steps run.
			bool isRecoverEmptyLifeButtonHiding = true;
			this.WarFieldController.UIRootController.HideRecoverEmptyLife(recoveredUnit, () => {
				isRecoverEmptyLifeButtonHiding = false;
			});
			var warField = this.WarField;
			var attackingUnit = warField.AttackingUnit;
			var defendingUnit = warField.DefendingUnit;
			var uc = WarFieldController.GetUnitControllerByUnit(recoveredUnit);
			uc.gameObject.SetActive(true);
			var player = this.WarField.GetCurrentPlayer();
			var currentUnit = player.Deck.CurrentUnit;
			if (currentUnit != null) {
				// Counts pending hides: each one adds one before it starts and subtracts one in
				// its callback. With three area controllers and an active current unit, it peaks
				// at 1+3+1+1=6.
				int waitCount = 0;
				waitCount++;
				WarFieldController.AreaSetController.HideSelectable(() => {
					waitCount--;
				});
				WarFieldController.ForEachAreaController(ac => {
					waitCount++;
					ac.HideSelectable(() => {
						waitCount--;
					});
					ac.GetConnectedRouteControllers().ForEach(rc => {
						rc.HideSelectable();
					});
				});
				waitCount++;
				WarFieldController.UnitSetController.HideCurrent(() => {
					waitCount--;
				});
				var currentUnitController = WarFieldController.GetUnitControllerByUnit(currentUnit);
				if (currentUnitController.gameObject.activeInHierarchy) {
					waitCount++;
					// Hosted on uc, whose object was activated above, rather than on the current
					// unit's controller.
					uc.StartCoroutine(currentUnitController.StopSelectable(() => {
						waitCount--;
					}));
				}
				while (waitCount > 0) {
					yield return null;
				}
			}
			
			// Opponents are taken from the recovered unit's current area, relative to its own
			// side's player. The count picks the appear variant and decides whether icons are
			// realigned.
			var opponentUnits = recoveredUnit.CurrentArea.GetOpponentAliveUnits(this.WarField.GetPlayerBySide(recoveredUnit.Side));
			bool isAppearRoutineCompleted = false;
			if (attackingUnit == recoveredUnit && opponentUnits.Count > 0) {
				this.WarFieldController.StartCoroutine(uc.AppearAttackingUnit(() => isAppearRoutineCompleted = true));
			} else if (attackingUnit == recoveredUnit) {
				this.WarFieldController.StartCoroutine(uc.Appear(() => isAppearRoutineCompleted = true));
			} else if (defendingUnit == recoveredUnit) {
				this.WarFieldController.StartCoroutine(uc.Appear(() => isAppearRoutineCompleted = true));
			} else {
				this.WarFieldController.StartCoroutine(uc.Appear(() => isAppearRoutineCompleted = true));
			}
			while (!isAppearRoutineCompleted) {
				yield return null;
			}
			if (opponentUnits.Count == 0) {
				bool isAligning = true;
				this.WarFieldController.StartCoroutine(uc.AlignStatusIcons(() => isAligning = false));
				while (isAligning) {
					yield return null;
				}
			}
			// The command ends only after the recover button has finished hiding.
			while (isRecoverEmptyLifeButtonHiding) {
				yield return null;
			}
			yield break;
		}
		private IEnumerator Wait(float time, System.Action callback) {
			yield return new UnityEngine.WaitForSeconds(time);
			callback();
		}
	}
}
