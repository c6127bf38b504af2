/*
 * Shows an OK alert when the opponent list has expired, and finishes only after the player
 * dismisses it.
 */
using System.Collections;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentsExpiredHandler : GameBehaviour, IPvpOpponentsExpiredHandler
	{
		private readonly string touchGuardKey = "PvpOpponentsExpiredHandler.Execute";

		public IEnumerator Execute()
		{
			Debug.LogWarning("Opponents expired.");

			TouchGuardManager.Guard(touchGuardKey);

			HudManager.HideFooter();

			bool waitingDialog = true;

			PvpUIRootController pvpUIRootController = GetComponentInChildren<PvpUIRootController>();

			AlertDialog dialog = AlertDialog.OpenOk(pvpUIRootController.transform,
				Text.Get("pvp.error.opponents_expired.title"),
				Text.Get("pvp.error.opponents_expired.message"),
				() => {
					waitingDialog = false;
				}
			);

			// Touches stay blocked and the footer stays hidden until the dialog has opened, so
			// nothing behind it can be tapped meanwhile. The loop below then waits for the OK
			// button.
			dialog.OnDialogOpened = () => {
				TouchGuardManager.Unguard(touchGuardKey);
			};

			while (waitingDialog) yield return null;
		}
	}
}
