/*
 * Holds a list of named states and keeps one current, switching between them on a MonoBehaviour's
 * coroutine. A switch first runs the current state's exit transition to its end. It then looks up
 * the next state by name, or takes the default state when the name is empty. It records the
 * previous state and runs the new state's enter transition, and IsStateSwitching is true
 * throughout the switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Shop.Utility
{
	public class StateMachine
	{
		public List<StateBase> states = new List<StateBase>();

		private StateBase currentState;

		private StateBase defaultState;

		private StateBase prevState;

		private bool isStateSwitching;

		public StateBase CurrentState
		{
			get { return currentState; }
		}

		public StateBase DefaultState
		{
			get { return defaultState; }
		}

		public StateBase PrevState
		{
			get { return prevState; }
		}

		public void Initialize()
		{
			states.Clear();
			currentState = null;
			defaultState = null;
			prevState = null;
		}

		public void AddState(StateBase state, bool asDefault = false)
		{
			// A null state is not added, but with asDefault set it still replaces the default with
			// null.
			if (state != null)
			{
				states.Add(state);
			}

			if (asDefault)
			{
				defaultState = state;
			}
		}

		public bool ChangeState(MonoBehaviour behaviour, string newState = "")
		{
			if (behaviour != null)
			{
				behaviour.StartCoroutine(ChangeStateCoroutine(newState));
				return true;
			}

			return false;
		}

		public bool IsStateSwitching()
		{
			return isStateSwitching;
		}

		private IEnumerator ChangeStateCoroutine(string newState)
		{
			isStateSwitching = true;

			if (currentState != null)
			{
				IEnumerator exitTransition = currentState.OnExitTransition();

				// The nested transition is stepped by hand and its yielded values are ignored, so
				// each step waits exactly one frame.
				while (exitTransition.MoveNext())
				{
					yield return null;
				}
			}

			StateBase nextState = null;

			if (string.IsNullOrEmpty(newState))
			{
				nextState = defaultState;
			}
			else
			{
				// A name that matches no state gives null, which leaves the machine in no state.
				nextState = states.Find(n => { return n.StateName == newState; });
			}

			prevState = currentState;
			currentState = nextState;

			if (currentState != null)
			{
				IEnumerator enterTransition = currentState.OnEnterTransition();

				while (enterTransition.MoveNext())
				{
					yield return null;
				}
			}

			isStateSwitching = false;

			yield break;
		}
	}
}
