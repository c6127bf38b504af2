/*
 * Plays the occupation effect of the unit's current area and yields each frame until the effect's
 * completion callback fires.
 */
using System.Collections;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Command.UnitCommand
{
	public class OccupyAreaCommand : UnitCommandBase
	{
		public override IEnumerator Execute()
		{
			var unit = Unit;
			var isDone = false;
			Controller.AreaController targetAreaController = WarFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);
            
			targetAreaController.PlayOccupationEffect(() => { isDone = true; });
            while (!isDone)
			{
				yield return null;
			}
		}
	}
}
