/*
 * Clears the highlights from the unit action when the current unit changes. It hides the area set,
 * every area, the current marker and the unit's selectable state in parallel, then waits until
 * each one reports done. It does nothing when there is no current unit.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Command
{
	public class ChangingCurrentUnitCommand : CommandBase
	{
		public ChangingCurrentUnitCommand () { }

		public override IEnumerator Execute ()
		{
			var unit = WarField.GetCurrentPlayer ().Deck.CurrentUnit;
			if (unit == null)
				yield break;

			var controller = WarFieldController;

			int waitCount = 0;
			waitCount++;
			controller.AreaSetController.HideSelectable (() => { waitCount--; });
			controller.ForEachAreaController (ac => {
				waitCount++;
				ac.HideSelectable (() => { waitCount--; });
				// Routes are hidden without a callback, so they are not waited on.
				ac.GetConnectedRouteControllers ().ForEach (rc => rc.HideSelectable ());
			});
			waitCount++;
			controller.UnitSetController.HideCurrent (() => { waitCount--; });
			var unitController = controller.GetUnitControllerByUnit (unit);
			waitCount++;
			unitController.StartCoroutine (unitController.StopSelectable (() => { waitCount--; }));

			while (waitCount > 0)
				yield return null;
		}
	}
}
