/*
 * Shows the area popup for the area set through SetAreaModel after hiding the calendar UI, and
 * returns to nextState once the popup is gone. On exit, the map marks the area as done, the UI
 * animates back, and then the progress bar is recalculated.
 */
using Landetix.GameComponent.AdventCalendar.Map;
using Landetix.GameComponent.AdventCalendar.Popup;
using Landetix.GameComponent.AdventCalendar.UI;
using Landetix.Model.AdventCalendar;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class ShowAreaPopupState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        [SerializeField]
        private AdventCalendarMapController mapController;
        [SerializeField]
        private AdventCalendarUIController uiController;
        [SerializeField]
        private AdventCalendarPopupController popupController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.WaitInput;

        IStateManager<AdventCalendarState> stateManager;
        private AdventAreaModel areaModel;
        private AdventCalendarAreaPopup areaPopupDialog = null;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.ShowAreaPopup; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public void SetAreaModel(AdventAreaModel areaModel)
        {
            this.areaModel = areaModel;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            yield return StartCoroutine(uiController.HideAnimation());
            // If another popup is already open, OpenAreaPopup returns that one. The as cast gives
            // null when it is the help popup, so the state leaves on its next update.
            areaPopupDialog = popupController.OpenAreaPopup(areaModel) as AdventCalendarAreaPopup;
            Debug.Log("ShowAreaPopupState:OnEnter");
        }

        public void OnUpdate()
        {
            // This class never clears the field. As a component reference it compares equal to
            // null once its object is destroyed, and leaving the state relies on that.
            if (areaPopupDialog == null)
            {
                stateManager.Change(nextState);
                return;
            }
        }

        public IEnumerator OnExit()
        {
            mapController.ShowDone(areaModel);
            yield return StartCoroutine(uiController.ShowAnimation());
            uiController.RecalcProgressBar();
            Debug.Log("ShowAreaPopupState:OnExit");
            isCurrent = false;
        }
    }
}
