/*
 * Ends the last round for a player. It waits until no tutorial cut scene exists and stops
 * background talk. If the player has a GemHandler, it waits for open alert dialogs, plays the lost
 * BGM, and shows the extend-round dialog. It then finishes when the war field is retired or the
 * user's ExtendRound count changes. Without a GemHandler it ends right after stopping the talk.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.Tutorial;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
    public class EndLastRoundCommand : PlayerCommandBase
    {
        public EndLastRoundCommand() : base() { }
        public override IEnumerator Execute()
        {
            var player = Player;
            if (player == null)
            {
                // With no player the command does nothing.
                yield break;
            }

            var cutSceneController = FindObjectOfType(typeof(TutorialCutSceneController)) as TutorialCutSceneController;
            // Polled every frame by searching the scene, until no TutorialCutSceneController
            // remains.
            while (cutSceneController != null)
            {
                yield return null;
                cutSceneController = FindObjectOfType(typeof(TutorialCutSceneController)) as TutorialCutSceneController;
            }

            WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop();

            var gemHandler = (player as Component).GetComponent<GemHandler>();
            if (gemHandler != null)
            {
                var alertDialog = FindObjectOfType(typeof(AlertDialog)) as AlertDialog;
                // Waits until no AlertDialog remains, so the extend dialog is not shown on top of
                // one.
                while (alertDialog != null)
                {
                    yield return null;
                    alertDialog = FindObjectOfType(typeof(AlertDialog)) as AlertDialog;
                }

                WarFieldController.GetComponent<WarFieldAudioController>().PlayLostBGM();

                var userPlayer = WarField.GetPlayerBySide(Side.User) as User;
                var statistic = userPlayer.Statistic;
                // A snapshot taken before the dialog. Example: it is 0 here, and accepting an
                // extension raises it to 1, which ends the loop below.
                uint extendRoundCount = statistic.ExtendRound;

                var extendRoundConfirmationDialogController = WarFieldController.UIRootController.ExtendRoundConfirmationDialogController;
                extendRoundConfirmationDialogController.ShowBackgroundOnShow = true;
                extendRoundConfirmationDialogController.HideHudBeforeShow = true;
                extendRoundConfirmationDialogController.HideFooterBeforeShow = true;
                extendRoundConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.Normal;

                // Show is called without a callback. Completion is detected only by the loop
                // condition.
                extendRoundConfirmationDialogController.Show();

                while (WarField.IsRetired == false && extendRoundCount == statistic.ExtendRound)
                {
                    yield return null;
                }
            }
        }
    }
}
