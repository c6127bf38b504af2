/*
 * Sets up the current player's unit action, or does nothing when that unit shares its area with
 * opponent units. Otherwise it shows the status bar, HUD and buttons. For a non-auto player with a
 * current unit, it also highlights the areas, routes and unit it can select. The coroutine waits
 * on the completion callbacks before it enables status-icon touching, enables the buttons and
 * unlocks input.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command
{
    public class BeginUnitActionCommand : CommandBase
	{
		public BeginUnitActionCommand () { }

		public override IEnumerator Execute ()
		{
			IPlayer player = WarField.GetCurrentPlayer ();
			IUnit unit = player.Deck.CurrentUnit;
			if (unit != null) {
				// With an opponent in the same area, the early exit also leaves input locked.
				List<IUnit> opponents = unit.CurrentArea.GetOpponentUnits (player);
				if (opponents.Count > 0) 
					yield break;
			}
			var controller = WarFieldController;
			controller.StartUnitAlignment ();

			// Counts the pending HUD and button animations: it goes up before each call and down
			// in that call's callback.
			int waitCount = 0;

			controller.UIRootController.StatusBarController.BeginUnitAction (null);
			waitCount++;
			controller.UIRootController.ShowHud (() => { waitCount--; });
			waitCount++;
			controller.UIRootController.ShowButtons (() => { waitCount--; });
			controller.UIRootController.ShowAutoMenuButton (null);
			controller.UIRootController.EnableAutoMenuButton ();

			// Auto players only get the HUD and buttons with buttons disabled; input is still
			// unlocked below so the auto-menu button can be used.
			if (player.IsAuto) {
				controller.UIRootController.DisableButtons ();
				while (waitCount > 0)
					yield return null;
			} else {
				// Non-auto players on a side other than the user's see the buttons, but the
				// buttons stay disabled.
				if (player.Side != Side.User)
					controller.UIRootController.DisableButtons ();
				if (unit != null) {
					bool changingUnit = true;
					controller.UIRootController.ChangeCurrentUnit (unit, () => { changingUnit = false; });

					controller.AreaSetController.ShowSelectable ();
					List<IArea> areas = unit.GetCurrentSelectableAreas ();
					IArea curArea = unit.CurrentArea;
					areas.ForEach (area => {
						var areaController = controller.GetAreaControllerByAreaID (area.ID);
						areaController.ShowSelectable ();
						if (area == curArea) {
							areaController.GetConnectedRouteControllers ().ForEach (rc => 
								rc.ShowSelectable ());
						}
					});
					controller.UnitSetController.ShowCurrent ();

					var unitController = controller.GetUnitControllerByUnit (unit);
					unitController.PlaySelectable ();

					// The unit change runs alongside the HUD and button animations, and both must
					// finish before touching is enabled.
					while (changingUnit)
						yield return null;
				}
				while (waitCount > 0)
					yield return null;

				controller.ForEachUnitController (eachUnitController => {
					eachUnitController.EnableTouchingStatusIcon ();
				});

				if (player.Side == Side.User && !player.IsAuto) {
					yield return null;
					controller.UIRootController.EnableButtons ();
				}
			}
			controller.UIRootController.UnlockInput ();
		}
	} 
}
