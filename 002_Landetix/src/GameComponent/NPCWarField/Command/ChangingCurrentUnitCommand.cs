/*
 * Clears the current unit's selection display by hiding the area set highlight, each area's
 * highlight and routes, and the current-unit marker, and by stopping the unit's selectable
 * animation. It waits until every one of these reports back. It does nothing when the current
 * player has no current unit.
 */
using System.Collections;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command
{
	
	public class ChangingCurrentUnitCommand : CommandBase
	{
		public override IEnumerator Execute()
		{	
			IUnit unit = WarField.GetCurrentPlayer().Deck.CurrentUnit;
			if(unit == null){
				yield break;
			}
			int waitCount = 0;
						
			// Each increment comes before its call, so a callback that fires right away cannot
			// bring the count to zero early. Route hides take no callback and are not waited for.
			waitCount++;
			WarFieldController.AreaSetController.HideSelectable(() => waitCount--);
			WarFieldController.ForEachAreaController(ac => {
				waitCount++;
				ac.HideSelectable(() => waitCount--);
				ac.GetConnectedRouteControllers().ForEach(rc => rc.HideSelectable());
			});
			waitCount++;
			WarFieldController.UnitSetController.HideCurrent(() => waitCount--);
			UnitController uc = WarFieldController.GetUnitControllerByUnit(unit);
			waitCount++;
			uc.StartCoroutine(uc.StopSelectable(() => waitCount--));
			while (waitCount > 0)
			{
				yield return null;
			}
			
		}
	}
}
