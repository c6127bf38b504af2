/*
 * Turns off status-icon touching on every unit controller, undoing what BeginUnitActionCommand
 * enabled, and completes at once.
 */
using System.Collections;

namespace Landetix.GameComponent.WarField.Command
{
	public class EndUnitActionCommand : CommandBase
	{
		public EndUnitActionCommand () { }

		public override IEnumerator Execute ()
		{
			WarFieldController.ForEachUnitController (eachUnitController => {
				eachUnitController.DisableTouchingStatusIcon ();
			});

			yield break;
		}
	}
}
