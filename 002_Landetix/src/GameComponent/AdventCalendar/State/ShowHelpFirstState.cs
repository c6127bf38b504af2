/*
 * Opens the help popup automatically on the first visit only, based on the campaign's
 * HelpModel.IsOpened flag, which the popup controller sets once the help popup opens. If help was
 * already seen, nothing is shown and the first update moves to nextState. Otherwise the UI hides,
 * the popup opens, and the state waits for the dialog reference to become null. It then moves on
 * and shows the UI again.
 */
using Landetix.GameComponent.AdventCalendar.Popup;
using Landetix.GameComponent.AdventCalendar.UI;
using Landetix.Model.AdventCalendar;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class ShowHelpFirstState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        [SerializeField]
        private AdventCalendarUIController uiController;
        [SerializeField]
        private AdventCalendarPopupController popupController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.WaitInput;

        IStateManager<AdventCalendarState> stateManager;
        private AdventCalendarHelpPopup helpDialog = null;
        /// <summary>
        /// Records whether the UI was hidden on this entry, so OnExit shows it again only in that
        /// case.
        /// </summary>
        private bool isShowHelp = false;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.ShowHelpFirst; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            isShowHelp = false;
            AdventCampaignModel campaignModel = adventCalendarController.CampaignModel;
            AdventHelpModel helpModel = campaignModel.HelpModel;
            if (!helpModel.IsOpened)
            {
                isShowHelp = true;
                yield return StartCoroutine(uiController.HideAnimation());
                helpDialog = popupController.OpenHelpPopup(campaignModel) as AdventCalendarHelpPopup;
            }
            Debug.Log("ShowHelpFirstState:OnEnter");
        }

        public void OnUpdate()
        {
            // helpDialog is null when no popup was opened or when OpenHelpPopup returned an area
            // popup, so the state moves on at once in those cases.
            if (helpDialog == null)
            {
                stateManager.Change(nextState);
                return;
            }
        }

        public IEnumerator OnExit()
        {
            if (isShowHelp)
            {
                yield return StartCoroutine(uiController.ShowAnimation());
            }
            Debug.Log("ShowHelpFirstState:OnExit");
            isCurrent = false;
        }
    }
}
