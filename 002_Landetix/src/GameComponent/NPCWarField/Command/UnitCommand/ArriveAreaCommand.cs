/*
 * Plays the arrival effect of the unit's current area and yields each frame until its callback
 * fires; when the unit's last area equals its current area, a hit sound plays first.
 */
using System.Collections;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.NPCWarField.Command.UnitCommand
{
	public class ArriveAreaCommand : UnitCommandBase
	{
		public override IEnumerator Execute()
		{
			var unit = Unit;
			var isDone = false;

			var targetAreaController = WarFieldController.GetAreaControllerByAreaID(unit.CurrentArea.ID);

			if (unit.LastArea == unit.CurrentArea)
			{
				DeALAudio.Instance.Play(
					"BattleActionHitSE",
					"SpearHit_Finish");
			}

			targetAreaController.PlayArrivalEffect(() => { isDone = true; });

			while (!isDone)
			{
				yield return null;
			}
		}
	}
}
