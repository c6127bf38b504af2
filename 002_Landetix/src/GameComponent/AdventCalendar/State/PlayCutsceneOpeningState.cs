/*
 * Plays the campaign's opening cut scene the first time the calendar is shown, then moves on to
 * nextState. OnEnter hides the UI and starts playback only when the campaign has a cut scene not
 * yet marked played. Otherwise isPlaying stays false and the first update leaves at once. The
 * finish callback marks the cut scene played, saves and clears isPlaying. OnExit shows the UI
 * again only if it was hidden.
 */
using Landetix.GameComponent.AdventCalendar.CutScene;
using Landetix.GameComponent.AdventCalendar.Popup;
using Landetix.GameComponent.AdventCalendar.UI;
using Landetix.Model.AdventCalendar;
using TeldaRel.Transaction;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class PlayCutsceneOpeningState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        private bool isPlaying = false;
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        [SerializeField]
        private AdventCalendarUIController uiController;
        [SerializeField]
        private AdventCalendarCutSceneController cutSceneController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.WaitInput;

        IStateManager<AdventCalendarState> stateManager;

        /// <summary>
        /// Records whether the UI was hidden on this entry, so OnExit restores it only in that
        /// case.
        /// </summary>
        private bool isPlayCutScene = false;

        private AdventCampaignModel campaignModel = null;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.PlayCutsceneOpening; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            isPlaying = false;
            isPlayCutScene = false;
            campaignModel = adventCalendarController.CampaignModel;

            if (campaignModel.HasCutScene && !campaignModel.IsPlayedCutScene)
            {
                isPlayCutScene = true;
                yield return StartCoroutine(uiController.HideForCutSceneAnimation());
                // isPlaying is set only after the hide finishes. During the hide the manager is
                // mid-transition and does not call OnUpdate, so the state cannot leave early.
                isPlaying = true;
                cutSceneController.Play(campaignModel.CutSceneID, FinishPlayCutScene);
            }
            Debug.Log("PlayCutSceneFirstState:OnEnter");
        }

        private void FinishPlayCutScene()
        {
            // Clearing campaignModel makes a second finish call do nothing.
            if (campaignModel != null)
            {
                campaignModel.IsPlayedCutScene = true;
                HeapManager.UpdateDirtyDao();
                campaignModel = null;
                isPlaying = false;
            }
        }

        public void OnUpdate()
        {
            if (!isPlaying && isCurrent)
            {
                stateManager.Change(nextState);
            }
        }

        public IEnumerator OnExit()
        {
            if (isPlayCutScene)
            {
                yield return StartCoroutine(uiController.ShowForCutSceneAnimation());
            }
            Debug.Log("PlayCutSceneFirstState:OnExit");
            isCurrent = false;
        }
    }
}
