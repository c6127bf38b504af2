/*
 * Collects the BattleState components on its GameObject in Initialize, which runs from Start, and
 * hands each one a reference to the machine. Goto by type, by name or by instance all end in
 * Change. Change calls EndState on the current state with the next state's name, records the
 * previous and current states, and then calls BeginState with the previous name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Switches between the BattleState components on its GameObject by name or type.
	/// </summary>
	public class BattleStateMachine : GameBehaviour
	{
		[SerializeField]
		protected string defaultStateName = string.Empty;

		private readonly List<BattleState> states = new List<BattleState>();

		public BattleState CurrentState { get; private set; }
		public BattleState PreviousState { get; private set; }

		protected virtual void Start()
		{
			Initialize();
		}

		public virtual void Initialize()
		{
			// Clearing first makes a repeat Initialize forget the old states and the current one,
			// without calling EndState on it.
			states.Clear();
			CurrentState = null;
			PreviousState = null;
			foreach (BattleState state in GetComponents<BattleState>()) {
				states.Add(state);
				state.Initialize(this);
			}
		}

		public T GetState<T>() where T : BattleState
		{
			foreach (BattleState state in states) {
				// Returns the first state, in component order, that is of type T or derives from
				// it.
				T found = state as T;
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public BattleState GetState(string stateName)
		{
			return states.Find(s => s.StateName == stateName);
		}

		public void Goto<T>() where T : BattleState
		{
			Change(GetState<T>());
		}

		public void Goto(string stateName)
		{
			Change(GetState(stateName));
		}

		public void Goto(BattleState state)
		{
			Change(state);
		}

		/// <summary>Goes to defaultStateName, or to the first state when none is set.</summary>
		public void GotoDefault()
		{
			// A set name that matches no state only logs a warning; it does not fall back to the
			// first state.
			if (!string.IsNullOrEmpty(defaultStateName)) {
				Goto(defaultStateName);
			} else if (states.Count > 0) {
				Change(states[0]);
			}
		}

		private void Change(BattleState next)
		{
			// An unknown name or type only logs a warning and leaves the current state running.
			if (next == null) {
				Debug.LogWarning(name + ": no such state in BattleStateMachine");
				return;
			}
			BattleState previous = CurrentState;
			string previousName = previous != null ? previous.StateName : string.Empty;
			if (previous != null) {
				// A state can go to itself: it gets EndState and then BeginState, both with its
				// own name.
				previous.EndState(next.StateName);
			}
			PreviousState = previous;
			CurrentState = next;
			next.BeginState(previousName);
		}
	}
}
