/*
 * Ends auto play: waits for the status bar's stop-auto animation to finish, then tells the UI root
 * that auto play has stopped.
 */
using System.Collections;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public class StopAutoCommand : PlayerCommandBase
	{
		public override IEnumerator Execute()
		{
			var hidingAuto = true;
			WarFieldController.UIRootController.StatusBarController.StopAuto(() => {
				hidingAuto = false;
			});
			while (hidingAuto) {
				yield return null;
			}

			WarFieldController.UIRootController.HandleAutoStopped();
		}
	}
}
