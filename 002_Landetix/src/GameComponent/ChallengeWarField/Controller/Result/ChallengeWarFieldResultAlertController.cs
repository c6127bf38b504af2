/*
 * Shows an end-of-event alert whose text depends on whether time ran out or the event closed, and
 * reports when the player dismisses it. Initialize sets the text and hides it, and StartAnimation
 * shows it and registers it for the back key. A confirm tap or back press unregisters it, hides it
 * and fires ConfirmButtonTap.
 */
using System;
using UnityEngine;
using TeldaRel.Scene;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
    public class ChallengeWarFieldResultAlertController : GameBehaviour, IBackKeyAcceptable
    {

        [SerializeField]
        private UILabel alertLabel;

        public Action ConfirmButtonTap = delegate { };

        public void Initialize(bool isTimeOver)
        {
            if (isTimeOver)
            {

                alertLabel.text = Text.Get("challenge_war_field.result.alert_event_time_over");
            }
            else
            {
                alertLabel.text = Text.Get("challenge_war_field.result.alert_event_closed");
            }

            gameObject.SetActive(false);            
        }

        public void StartAnimation()
        {
            HistoryManager.PushBackableElem(this);
            gameObject.SetActive(true);
        }

        public void OnConfirmButtonTapped()
        {
            HistoryManager.PopBackableElem();
            gameObject.SetActive(false);
            ConfirmButtonTap();
        }

        public void Back()
        {
            OnConfirmButtonTapped();
        }
    }
}
