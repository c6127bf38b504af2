/*
 * Coroutine run when the opponents are invalid. It blocks touches, hides the footer, opens an OK
 * alert with a localized title and message under the PvpUIRootController found among this object's
 * children, and finishes only after OK is pressed. The touch guard is lifted as soon as the dialog
 * reports it has opened, so the OK button can be tapped. The footer is not shown again here.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpInvalidOpponentsHandler : GameBehaviour, IPvpInvalidOpponentsHandler
    {
        private readonly string touchGuardKey = "PvpInvalidOpponentsHandler.Execute";

        public IEnumerator Execute()
        {
            Debug.LogWarning("Opponents are invalid.");

            TouchGuardManager.Guard(touchGuardKey);

            HudManager.HideFooter();

            bool waitingDialog = true;

            var pvpUIRootController = GetComponentInChildren<PvpUIRootController>();
            var dialog = AlertDialog.OpenOk(
                pvpUIRootController.transform,
                TeldaRel.Localize.Text.Get("pvp.error.invalid_opponents.title"),
                TeldaRel.Localize.Text.Get("pvp.error.invalid_opponents.message"),
                () =>
                {
                    waitingDialog = false;
                });
            dialog.OnDialogOpened = () =>
                {
                    TouchGuardManager.Unguard(touchGuardKey);
                };

            while (waitingDialog)
            {
                yield return null;
            }
            yield break;
        }
    }
}
