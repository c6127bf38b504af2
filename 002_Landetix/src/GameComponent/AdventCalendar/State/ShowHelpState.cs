/*
 * Opens the help popup on request, whether or not it was seen before, after hiding the calendar
 * UI. It returns to nextState once the dialog reference is null and shows the UI again on exit.
 */
using Landetix.GameComponent.AdventCalendar.Popup;
using Landetix.GameComponent.AdventCalendar.UI;
using Landetix.Model.AdventCalendar;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class ShowHelpState : GameBehaviour, IState<AdventCalendarState>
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

        public AdventCalendarState State
        {
            get { return AdventCalendarState.ShowHelp; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            yield return StartCoroutine(uiController.HideAnimation());
            AdventCampaignModel campaignModel = adventCalendarController.CampaignModel;
            AdventHelpModel helpModel = campaignModel.HelpModel;
            // If a popup is already open, OpenHelpPopup returns it. An area popup fails the as
            // cast, which leaves helpDialog null, so the state leaves on its next update.
            helpDialog = popupController.OpenHelpPopup(campaignModel) as AdventCalendarHelpPopup;
            Debug.Log("ShowHelpState:OnEnter");
        }

        public void OnUpdate()
        {
            // This class never clears helpDialog. As a component reference it compares equal to
            // null once its object is destroyed, which is how the state notices that the popup is
            // gone.
            if (helpDialog == null)
            {
                stateManager.Change(nextState);
                return;
            }
        }

        public IEnumerator OnExit()
        {
            yield return StartCoroutine(uiController.ShowAnimation());
            Debug.Log("ShowHelpState:OnExit");
            isCurrent = false;
        }
    }
}
