/*
 * Runs the animated sequence that switches the PvP opponent selection to a new opponent.
 * Initialize caches the child controllers once. Execute is a coroutine: when an opponent was
 * already selected, it plays the select-out and slide-out transitions and waits for both. It then
 * fills the selected-opponent panel, marks the new opponent in the current layout pattern, plays
 * the select and slide-in transitions, and finally enables the decide button. Each wait is a loop
 * that yields one frame until a completion callback clears its flag, so the caller must run
 * Execute as a coroutine and let it finish.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpSelectOpponentHandler : GameBehaviour, IPvpSelectOpponentHandler
    {
        private PvpFlagFieldRootController flagFieldRootController;
        private PvpBattleSkipSettingButtonController battleSkipSettingButtonController;
        private PvpSelectedOpponentController selectedOpponentController;
        private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
        private PvpDecideOpponentButtonController decideOpponentButtonController;
        private PvpEventTopTransition eventTopTransition;
        private PvpInformationBarController informationBarController;

        /// <summary>
        /// Must run before Execute. GetComponentInChildren without includeInactive skips inactive
        /// objects, so each of these children has to be active at this point or its field stays
        /// null.
        /// </summary>
        public void Initialize()
        {
            flagFieldRootController = GetComponentInChildren(typeof(PvpFlagFieldRootController)) as PvpFlagFieldRootController;
            battleSkipSettingButtonController = GetComponentInChildren(typeof(PvpBattleSkipSettingButtonController)) as PvpBattleSkipSettingButtonController;
            selectedOpponentController = GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController;
            opponentLayoutPatternCollectionController = GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController;
            decideOpponentButtonController = GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController;
            eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
            informationBarController = GetComponentInChildren<PvpInformationBarController>();
        }

        public IEnumerator Execute(IPvpOpponent opponent)
        {
            selectedOpponentController.Active = true;
            opponentLayoutPatternCollectionController.Active = true;
            informationBarController.Hide(false);
            // isFirstSelect stays true only when nothing was selected yet; it skips the out and in
            // slides and is passed on to EventTopEnemySelect.
            bool isFirstSelect = true;
            bool slideLeft = false;
            var currentOpponentLayoutPatternController = opponentLayoutPatternCollectionController.CurrentOpponentLayoutPatternController;
            if (currentOpponentLayoutPatternController.SelectedOpponent != null)
            {
                selectedOpponentController.HideSkillGaugeMaxEffect();
                var lastIndex = currentOpponentLayoutPatternController.SelectedOpponent.Index;
                var maxIndex = opponentLayoutPatternCollectionController.OpponentCount - 1;
                // Treats indices as a ring and slides left when moving forward. With five
                // opponents (maxIndex 4), going from 1 to 3 slides left. Going from 0 to 4 counts
                // as stepping back and slides right. Going from 4 to 0 wraps forward and slides
                // left, and 3 to 1 slides right.
                if ((lastIndex < opponent.Index && (lastIndex != 0 || opponent.Index != maxIndex)) ||
                     (lastIndex == maxIndex && opponent.Index == 0))
                {
                    slideLeft = true;
                }

                isFirstSelect = false;
                bool waitingCancalTransition = true;
                eventTopTransition.EventTopEnemySelectOut(false, () => waitingCancalTransition = false);

                var waitingSlideOutTransition = true;
                if (slideLeft)
                {
                    eventTopTransition.EventTopEnemySlideOutToLeft(() => waitingSlideOutTransition = false);
                }
                else
                {
                    eventTopTransition.EventTopEnemySlideOutToRight(() => waitingSlideOutTransition = false);
                }

                // Both out transitions run at once; the new opponent is not set up until each has
                // called back.
                while (waitingCancalTransition || waitingSlideOutTransition)
                {
                    yield return null;
                }

                eventTopTransition.StopVictoriesBonus();
            }

            // The opponent must be a Component carrying IPvpUserName and IPvpOpponentUserRating,
            // since both are read from its GameObject.
            var opponentComponent = opponent as Component;
            var userName = opponentComponent.GetComponent(typeof(IPvpUserName)) as IPvpUserName;
            var opponentUserRating = opponentComponent.GetComponent(typeof(IPvpOpponentUserRating)) as IPvpOpponentUserRating;

            // Passing false makes the panel show the money without the consecutive-win bonus;
            // showMoneyLabelAction below then counts up to the full amount through
            // CountUpAvailableMoney.
            selectedOpponentController.Setup(opponent, userName, opponentUserRating, false);

            currentOpponentLayoutPatternController.SelectOpponent(opponent);

            eventTopTransition.SelectEnemy(opponent.Index);

            var bonusMoneyExists = opponent.ConsecutiveWinCountBonusMoney > 0;
            Action<float, Action> showMoneyLabelAction = (wait, callback) =>
            {
                selectedOpponentController.CountUpAvailableMoney(wait, callback);
            };

            bool waitingSelectTransition = true;
            eventTopTransition.EventTopEnemySelect(isFirstSelect, bonusMoneyExists, showMoneyLabelAction,
                () => waitingSelectTransition = false);

            // The slide-in comes from the side opposite the slide-out, so a left slide-out enters
            // from the right.
            bool waitingSlideInTransition = false;
            if (!isFirstSelect)
            {
                waitingSlideInTransition = true;
                if (slideLeft)
                {
                    eventTopTransition.EventTopEnemySlideInFromRight(() => waitingSlideInTransition = false);
                }
                else
                {
                    eventTopTransition.EventTopEnemySlideInFromLeft(() => waitingSlideInTransition = false);
                }
            }

            // 遷移終わりを待つ
            while (waitingSelectTransition || waitingSlideInTransition)
            {
                // Called on every frame of the transitions so the skip button's sprite colour is
                // forced up to date while they run.
                battleSkipSettingButtonController.ForceUpdateCompositeButtonSpriteColor();
                yield return null;
            }

            selectedOpponentController.ShowSkillGaugeMaxEffect(opponent);

            flagFieldRootController.Visible = false;

            bool enablingButton = true;
            decideOpponentButtonController.EnableButton(() => enablingButton = false);
            while (enablingButton)
            {
                yield return null;
            }

            // Runs only after the decide button reports that it is enabled.
            currentOpponentLayoutPatternController.SelectedOpponentUnitIconController.FinishSelection();

            Debug.Log("Opponent selected: " + opponent.ToString());
        }
    }
}
