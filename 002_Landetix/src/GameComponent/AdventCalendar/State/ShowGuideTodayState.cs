/*
 * Shows the guide character leading the camera to today's area, then moves to nextState. On entry
 * it plays the guide sequence when the current area's IsPlayedCutScene flag is still false, or
 * always when isForcePlay is set. The sequence focuses the guide, awaits its jump, shows its
 * balloon and waits. It then focuses the current area, waits for that callback, waits again and
 * hides the balloon. OnUpdate leaves only while no sequence is playing.
 */
using Landetix.GameComponent.AdventCalendar.Map;
using Landetix.Model.AdventCalendar;
using TeldaRel.Transaction;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class ShowGuideTodayState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private bool isForcePlay = false;
        [SerializeField]
        private AdventCalendarController adventCalendarController;
        [SerializeField]
        private AdventCalendarMapController mapController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.ShowHelpFirst;

        [SerializeField]
        private float waitShowBaloon = 1.0f;
        [SerializeField]
        private float waitShowArea = 1.0f;

        AdventAreaModel areaModel;

        IStateManager<AdventCalendarState> stateManager;

        bool isPlaying = false;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.ShowGuideToday; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            AdventCampaignModel campaignModel = adventCalendarController.CampaignModel;
            areaModel = campaignModel.CurrentArea;
            // && binds tighter than ||, so isForcePlay plays the guide even with no current area.
            // For example, an already-played area with isForcePlay false skips the guide and
            // leaves on the next update.
            if (areaModel != null && !areaModel.IsPlayedCutScene || isForcePlay)
            {
                yield return StartCoroutine(PlayGuide());
            }
        }

        private IEnumerator PlayGuide()
        {
            // Set before the first yield, so it is already true when the entering transition ends
            // and OnUpdate starts running.
            isPlaying = true;
            mapController.FocusGuideChara();
            yield return StartCoroutine(mapController.JumpGuideCharaAnimation());
            mapController.ShowGuideCharaBaloon();
            yield return new WaitForSeconds(waitShowBaloon);
            bool isFinish = false;
            // The callback only flips a local flag, which the loop below polls once per frame.
            mapController.FocusToCurrentArea(() =>
                {
                    isFinish = true;
                });
            while (!isFinish)
            {
                yield return null;
            }
            yield return new WaitForSeconds(waitShowArea);
            mapController.HideGuideCharaBaloon();
            isPlaying = false;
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
            // The guide's replay test reads this flag, so it is set here for an area without a cut
            // scene. Areas with a cut scene get the flag from PlayCutsceneTodayState when playback
            // finishes.
            if (areaModel != null && !areaModel.HasCutScene)
            {
                areaModel.IsPlayedCutScene = true;
                HeapManager.UpdateDirtyDao();
                areaModel = null;
            }
            isCurrent = false;
            yield break;
        }
    }
}
