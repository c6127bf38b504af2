/*
 * Plays the current area's cut scene the first time that area is reached, reading the area from
 * the campaign's CurrentArea on entry. If there is no current area, no cut scene, or one already
 * played, nothing is hidden and the first update moves to nextState. Otherwise the UI is hidden
 * and playback starts. The finish callback marks the area's cut scene played, saves and clears
 * isPlaying. OnExit shows the UI only when it was hidden.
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
    public class PlayCutsceneTodayState : GameBehaviour, IState<AdventCalendarState>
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
        private AdventAreaModel areaModel = null;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.PlayCutsceneToday; }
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
            AdventCampaignModel campaignModel = adventCalendarController.CampaignModel;
            areaModel = campaignModel.CurrentArea;
            // areaModel is tested for null first, so a campaign without a current area falls
            // through to an immediate exit.
            if (areaModel != null && areaModel.HasCutScene && !areaModel.IsPlayedCutScene)
            {
                isPlayCutScene = true;
                yield return StartCoroutine(uiController.HideForCutSceneAnimation());
                isPlaying = true;
                cutSceneController.Play(areaModel.CutSceneID, FinishPlayCutScene);
            }
            Debug.Log("PlayCutSceneFirstState:OnEnter");
        }

        private void FinishPlayCutScene()
        {
            if (areaModel != null)
            {
                areaModel.IsPlayedCutScene = true;
                HeapManager.UpdateDirtyDao();
                // Clearing areaModel makes a repeated finish call do nothing.
                areaModel = null;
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
