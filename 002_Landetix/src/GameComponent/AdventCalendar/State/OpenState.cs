/*
 * Entry state that turns map tapping off when entered. On the first update after entering, it asks
 * the manager to move to nextState, which is ShowHelpFirst unless set otherwise in the inspector.
 */
using Landetix.GameComponent.AdventCalendar.Map;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class OpenState : GameBehaviour, IState<AdventCalendarState>
    {
        [SerializeField]
        private bool isCurrent = false;
        [SerializeField]
        private AdventCalendarMapController mapController;

        [SerializeField]
        private AdventCalendarState nextState = AdventCalendarState.ShowHelpFirst;

        IStateManager<AdventCalendarState> stateManager;

        public AdventCalendarState State
        {
            get { return AdventCalendarState.Open; }
        }

        public void Initialize(IStateManager<AdventCalendarState> stateManager)
        {
            this.stateManager = stateManager;
        }

        public IEnumerator OnEnter()
        {
            isCurrent = true;
            // Taps stay off through the states that follow; WaitInputState turns them back on in
            // its OnEnter.
            mapController.SetTapEnable(false);
            yield break;
        }

        public void OnUpdate()
        {
            if (isCurrent)
            {
                stateManager.Change(nextState);
            }
        }

        public IEnumerator OnExit()
        {
            isCurrent = false;
            yield break;
        }
    }
}
