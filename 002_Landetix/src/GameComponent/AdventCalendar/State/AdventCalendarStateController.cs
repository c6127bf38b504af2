/*
 * Runs the advent calendar as a state machine over the IState components on this same GameObject,
 * keyed by the state each one reports. Initialize builds the map and hands each state this
 * manager. Open then enters the initial state, and from there states ask for transitions through
 * Change. A transition guards touch input and awaits the old state's OnExit, then the new state's
 * OnEnter. Update calls the current state's OnUpdate only while no transition is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.AdventCalendar.State
{
    public class AdventCalendarStateController : GameBehaviour, IStateManager<AdventCalendarState>
    {
        private const string TouchGuardKey = "AdventCalendarStateController.Guard";

        [SerializeField]
        private AdventCalendarState initialState;
        private AdventCalendarState currentState;
        [SerializeField]
        private bool isInTransition = true;

        private Dictionary<AdventCalendarState, IState<AdventCalendarState>> stateMap
            = new Dictionary<AdventCalendarState, IState<AdventCalendarState>>();

        public void Initialize()
        {
            stateMap = new Dictionary<AdventCalendarState, IState<AdventCalendarState>>();
            // If two components report the same state, the later one in GetComponents order
            // replaces the earlier in the map, although both are initialized.
            Component[] gameBehaviors = GetComponents(typeof(IState<AdventCalendarState>));
            foreach (Component behavior in gameBehaviors)
            {
                IState<AdventCalendarState> state = behavior as IState<AdventCalendarState>;
                if (state != null)
                {
                    stateMap[state.State] = state;
                    state.Initialize(this);
                }
            }
        }

        public void Open()
        {
            // Needs Initialize first and a component for initialState; otherwise the dictionary
            // lookup throws.
            currentState = initialState;
            isInTransition = false;
            StartCoroutine(stateMap[currentState].OnEnter());
        }

        public AdventCalendarState State
        {
            get { return currentState; }
        }

        public void Change(AdventCalendarState state)
        {
            // Asking for the current state does nothing. An unknown state passes this test, but
            // ChangeIter then skips it.
            if (currentState != state)
            {
                StartCoroutine(ChangeIter(state));
            }
        }

        private IEnumerator ChangeIter(AdventCalendarState state)
        {
            if (stateMap.ContainsKey(state))
            {
                TouchGuardManager.Guard(TouchGuardKey);
                isInTransition = true;
                var oldState = currentState;
                var newState = state;
                yield return StartCoroutine(stateMap[oldState].OnExit());
                // currentState switches before OnEnter runs, so State already reports the new
                // state while that state is entering.
                currentState = newState;
                yield return StartCoroutine(stateMap[newState].OnEnter());
                currentState = newState;
                isInTransition = false;
                TouchGuardManager.Unguard(TouchGuardKey);
            }
        }

        private void Update()
        {
            if (stateMap.ContainsKey(currentState) && !isInTransition)
            {
                stateMap[currentState].OnUpdate();
            }
        }

        public IState<AdventCalendarState> GetStateController(AdventCalendarState state)
        {
            if (stateMap.ContainsKey(state))
            {
                return stateMap[state];
            }
            // Returns null for a state with no component, so callers must check the result before
            // casting it.
            return null;
        }
    }
}
