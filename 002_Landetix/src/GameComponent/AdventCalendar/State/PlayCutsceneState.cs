/*
 * Plays a cut scene chosen from outside through SetCutSceneModel. It hides the UI first and shows
 * it again on exit in every case. When playback ends, the model is marked played, saved and
 * cleared, which lets OnUpdate request nextState. Because the model is cleared after each
 * playback, it has to be set again before the next entry. With no model, or an ID of zero or less,
 * the state leaves on its next update.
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
    public class PlayCutsceneState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private bool isPlaying = false;
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        [SerializeField]
        private AdventCalendarUIController uiController;
        [SerializeField]
        private AdventCalendarCutSceneController cutSceneController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.WaitInput;

        private AdventCutSceneModel cutSceneModel = null;

        IStateManager<AdventCalendarState> stateManager;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.PlayCutscene; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public void SetCutSceneModel(AdventCutSceneModel cutSceneModel)
        {
            this.cutSceneModel = cutSceneModel;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            // Set before the hide animation so OnUpdate does not leave mid-hide; if no valid
            // cutscene is set it is cleared after the hide so the state leaves.
            isPlaying = true;
            yield return StartCoroutine(uiController.HideForCutSceneAnimation());
            // For example, a model with CutSceneID 0 takes the else branch: isPlaying turns false,
            // the next OnUpdate requests nextState, and OnExit still shows the UI.
            if (cutSceneModel != null && cutSceneModel.CutSceneID > 0)
            {
                isPlaying = true;
                cutSceneController.Play(cutSceneModel.CutSceneID, FinishPlayCutScene);
            }
            else
            {
                isPlaying = false;
            }
            Debug.Log("PlayCutsceneState:OnEnter");
        }

        private void FinishPlayCutScene()
        {
            if (cutSceneModel != null)
            {
                cutSceneModel.IsPlayedCutScene = true;
                HeapManager.UpdateDirtyDao();
                // Clearing the model makes a repeated finish call do nothing and forces a fresh
                // SetCutSceneModel before the next entry.
                cutSceneModel = null;
                isPlaying = false;
            }
        }

        public void OnUpdate()
        {
            if (!isPlaying && isCurrent)
            {
                stateManager.Change(nextState);
                // Setting isPlaying back to true marks the request as made, so later updates on
                // this component do not ask for the change again.
                isPlaying = true;
            }
        }

        public IEnumerator OnExit()
        {
            // This runs unconditionally because OnEnter always hides the UI, even when no cut
            // scene plays.
            yield return StartCoroutine(uiController.ShowForCutSceneAnimation());
            Debug.Log("PlayCutsceneState:OnExit");
            isCurrent = false;
        }
    }
}
