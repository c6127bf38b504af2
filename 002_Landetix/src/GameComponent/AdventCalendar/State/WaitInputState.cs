/*
 * Idle state in which the map accepts taps: entering enables tapping and leaving disables it.
 * OnUpdate never requests a change, so the machine stays here until other code calls Change.
 */
using Landetix.GameComponent.AdventCalendar.Map;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class WaitInputState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private AdventCalendarMapController mapController;

        IStateManager<AdventCalendarState> stateManager;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.WaitInput; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            mapController.SetTapEnable(true);
            yield break;
        }

        public void OnUpdate()
        {

        }

        public IEnumerator OnExit()
        {
            isCurrent = false;
            // Tapping is turned off before the next state's OnEnter runs, since the manager awaits
            // OnExit first.
            mapController.SetTapEnable(false);
            yield break;
        }
    }
}
