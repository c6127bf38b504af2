/*
 * Cancels skill targeting. It removes the current skill effect controller, hides the selection
 * state on the unit set, on every unit and on every area, undims the units, and shows the skill
 * panel again. It completes once the panel reports shown and every hide callback has returned.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Controller.SkillEffect;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;

namespace Landetix.GameComponent.WarField.Command.PlayerCommand
{
    public class CancelSkillCommand : PlayerCommandBase
    {
        public CancelSkillCommand() : base() { }
        public override IEnumerator Execute()
        {
            var skillEffectController = WarFieldController.gameObject.GetComponent<SkillEffectControllerBase>();
            if (skillEffectController != null)
            {
                GameObject.Destroy(skillEffectController);
            }

            // Incremented before each asynchronous hide starts and decremented in its callback.
            // Example: 3 units and 2 areas give 1+3+1+2 = 7 pending callbacks.
            int stopSelectableCount = 0;
            stopSelectableCount++;
            WarFieldController.UnitSetController.HideCurrent(() => {
                stopSelectableCount--;
            });
            WarFieldController.ForEachUnitController(unitController => {
                stopSelectableCount++;
                unitController.StartCoroutine(unitController.StopSelectable(() => {
                    stopSelectableCount--;
                }));
                // The undim and status-icon calls are not counted, so the command can finish
                // before the undim ends.
                unitController.StartCoroutine(unitController.PlayUndim());
                unitController.EnableTouchingStatusIcon();
            });

            stopSelectableCount++;
            WarFieldController.AreaSetController.HideSelectable(() => {
                stopSelectableCount--;
            });
            WarFieldController.ForEachAreaController(areaController => {
                stopSelectableCount++;
                areaController.HideSelectable(() => {
                    stopSelectableCount--;
                });
            });

            var skillPanelController = WarFieldController.UIRootController.SkillPanelController;
            skillPanelController.ShowBackgroundOnShow = true;
            skillPanelController.HideHudBeforeShow = false;
            skillPanelController.HideFooterBeforeShow = false;
            skillPanelController.DialogTransitionMode = DialogTransitionMode.Normal;

            bool shown = false;
            skillPanelController.Show(() => {
                shown = true;
            });

            // Both conditions must hold: the panel is shown and no hide callback is still pending.
            while (shown == false || stopSelectableCount > 0)
            {
                yield return null;
            }
        }
    }
}
