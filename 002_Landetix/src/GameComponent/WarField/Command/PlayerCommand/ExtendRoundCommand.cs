/*
 * Resumes play after a round extension. It restarts the BGM, updates the round display, and
 * unlocks input. If the user player is on auto, input is locked while the auto button hides and
 * auto is stopped.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
    public class ExtendRoundCommand : PlayerCommandBase
    {
        public ExtendRoundCommand() : base() { }
        public override IEnumerator Execute()
        {
            WarFieldController.GetComponent<WarFieldAudioController>().PlayBgm();

            bool isUpdatingRound = false;
            // The display gets RemainingRound - 1. Example: RemainingRound 3 shows 2. The loop
            // waits for this update's callback.
            WarFieldController.UIRootController.UpdateRound(WarField.RemainingRound - 1, () => {
                isUpdatingRound = true;
            });
            while (isUpdatingRound == false)
            {
                yield return null;
            }
            WarFieldController.UIRootController.UnlockInput();

            var userPlayer = WarField.GetPlayerBySide(Side.User);
            if (userPlayer.IsAuto == true)
            {
                bool stopAutoStarted = false;
                WarFieldController.UIRootController.LockInput();
                WarFieldController.UIRootController.WarFieldAutoMenuButtonController.HideAuto(() => {
                    // Input is unlocked here only when StopAuto returns false. Otherwise it stays
                    // locked after this command.
                    if (userPlayer.StopAuto() == false)
                    {
                        WarFieldController.UIRootController.UnlockInput();
                    }

                    stopAutoStarted = true;
                });

                // Waits for the hide callback, which runs after StopAuto has been called.
                while (stopAutoStarted == false)
                {
                    yield return null;
                }
            }
        }
    }
}
