/*
 * Switches the player to auto play. It disables buttons and hides highlighted areas and routes
 * without waiting for them, then waits for the status bar's start-auto animation before telling
 * the UI root that auto play has started.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
	public class StartAutoCommand : PlayerCommandBase
	{
		public override IEnumerator Execute()
		{
			WarFieldController.UIRootController.DisableButtons();
			WarFieldController.AreaSetController.HideSelectable();
			WarFieldController.ForEachAreaController(ac => {
				ac.HideSelectable();
				ac.GetConnectedRouteControllers().ForEach(rc => {
					rc.HideSelectable();
				});
			});
			
			var showingAuto = true;
			WarFieldController.UIRootController.StatusBarController.StartAuto(() => {
				showingAuto = false;
			});
			while (showingAuto) {
				yield return null;
			}

			WarFieldController.UIRootController.HandleAutoStarted();
		}
	}
}
