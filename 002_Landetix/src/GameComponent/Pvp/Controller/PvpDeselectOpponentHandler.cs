/*
 * Undoes an opponent selection on the PvP screen and restores the selection state. Initialize
 * caches the child controllers that Execute uses, so it must run first. Execute reactivates the
 * selected opponent, layout and flag field views and cancels the opponent on the current layout
 * pattern if there is one. It then waits twice: for the EventTop enemy-select-out transition and
 * for the decide button to finish enabling. Only then does it release the touch guard the deselect
 * icon button took on click, so input stays blocked for the whole sequence.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDeselectOpponentHandler : GameBehaviour, IPvpDeselectOpponentHandler
    {
        private PvpFlagFieldRootController flagFieldRootController;
        private PvpBattleSkipSettingButtonController battleSkipSettingButtonController;
        private PvpSelectedOpponentController selectedOpponentController;
        private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
        private PvpDeselectOpponentUnitIconButtonController deselectOpponentUnitIconButtonController;
        private PvpDecideOpponentButtonController decideOpponentButtonController;
        private PvpEventTopTransition eventTopTransition;
        private PvpInformationBarController informationBarController;

        public void Initialize()
        {
            this.flagFieldRootController = (this.GetComponentInChildren(typeof(PvpFlagFieldRootController)) as PvpFlagFieldRootController);
            this.battleSkipSettingButtonController = (this.GetComponentInChildren(typeof(PvpBattleSkipSettingButtonController)) as PvpBattleSkipSettingButtonController);
            this.selectedOpponentController = (this.GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController);
            this.opponentLayoutPatternCollectionController = (this.GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController);
            this.deselectOpponentUnitIconButtonController = (this.GetComponentInChildren(typeof(PvpDeselectOpponentUnitIconButtonController)) as PvpDeselectOpponentUnitIconButtonController);
            this.decideOpponentButtonController = (this.GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController);
            this.eventTopTransition = base.GetComponentInChildren<PvpEventTopTransition>();
            this.informationBarController = base.GetComponentInChildren<PvpInformationBarController>();
        }

        public IEnumerator Execute(IPvpOpponent opponent)
        {
            this.selectedOpponentController.Active = true;
            this.opponentLayoutPatternCollectionController.Active = true;
            this.flagFieldRootController.Visible = true;
            // CurrentOpponentLayoutPatternController may be null, in which case there is no
            // opponent to cancel.
            if (this.opponentLayoutPatternCollectionController.CurrentOpponentLayoutPatternController != null)
            {
                this.opponentLayoutPatternCollectionController.CurrentOpponentLayoutPatternController.CancelOpponent();
            }
            this.selectedOpponentController.HideSkillGaugeMaxEffect();
            this.informationBarController.Show();

            // EventTop側の待ちを行う
            bool waitingCancalTransition = true;
            this.eventTopTransition.EventTopEnemySelectOut(true, delegate
            {
                waitingCancalTransition = false;
            });
            // Refreshing inside the loop updates the skip button's composite sprite color on each
            // frame of the transition, not only at its end.
            while (waitingCancalTransition)
            {
                this.battleSkipSettingButtonController.ForceUpdateCompositeButtonSpriteColor();
                yield return null;
            }

            // The victories bonus display is stopped only after the transition has completed.
            this.eventTopTransition.StopVictoriesBonus();

            bool enablingButton = true;
            // Re-enables the decide button that the deselect icon button disabled on click; the
            // callback fires after the button's transition duration.
            this.decideOpponentButtonController.EnableButton(delegate
            {
                enablingButton = false;
            });
            while (enablingButton)
            {
                yield return null;
            }
            // Releasing the guard last keeps touches blocked until the decide button is usable
            // again.
            this.deselectOpponentUnitIconButtonController.FinishDeselection();
            Debug.Log("Opponent deselected");
            yield break;
        }
    }
}
