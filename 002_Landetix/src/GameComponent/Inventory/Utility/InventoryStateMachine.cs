/*
 * Keeps one InventoryStateBase current, chosen by name, and switches states in a coroutine started
 * on a MonoBehaviour the caller supplies. The old state's exit transition runs to the end, then
 * the new state's enter transition runs, and IsStateSwitching stays true throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Landetix.GameComponent.Inventory.Utility {
	public class InventoryStateMachine {
		private InventoryStateBase currentState = null;
		private InventoryStateBase defaultState = null;
		public List<InventoryStateBase> states = new List<InventoryStateBase> ();
		private bool isStateSwitching = false;
		
		public InventoryStateBase CurrentState {
			get {
				return currentState;
			}
		}

		public InventoryStateBase DefaultState {
			get {
				return defaultState;
			}
		}
		
		public void Initialize () {
			this.states.Clear ();
			this.currentState = null;
			this.defaultState = null;
		}
		
		/// <summary>
		/// A null state is not added to the list, but if asDefault is true it still clears the
		/// default.
		/// </summary>
		public void AddState (InventoryStateBase state, bool asDefault = false) {
			if (state != null) {
				states.Add (state);
			}
			if (asDefault) {
				this.defaultState = state;
			}
		}
		
		/// <summary>
		/// Returns false and does nothing when behaviour is null; otherwise the switch is a Unity
		/// coroutine, which stops if that object is deactivated or destroyed.
		/// </summary>
		public bool ChangeState (MonoBehaviour behaviour, string newState = "") {
			if (behaviour != null) {
				behaviour.StartCoroutine (ChangeStateCoroutine (newState));
				return true;
			}
			return false;
		}

		public bool IsStateSwitching () {
			return isStateSwitching;
		}

		private IEnumerator ChangeStateCoroutine (string newState) {
			Debug.Log ("------ " + (this.currentState != null ? this.currentState.StateName : "null") + " -> " + newState);
			this.isStateSwitching = true;
			
			if (currentState != null) {
				IEnumerator exitTransition = this.currentState.OnExitTransition ();
				// Each MoveNext advances the transition by one step, and this waits one frame per
				// step whatever the step yielded.
				while (exitTransition.MoveNext ()) {
					yield return null;
				}
			}
			InventoryStateBase nextState = null;
			// An empty name picks defaultState and an unknown name makes Find return null, so
			// either case can leave no current state and skip the enter transition.
			if (String.IsNullOrEmpty (newState)) {
				nextState = this.defaultState;
			} else {
				nextState = states.Find ((n) => {
					return (n.StateName == newState);
				});
			}
			this.currentState = nextState;
			
			if (this.currentState != null) {
				IEnumerator enterTransition = this.currentState.OnEnterTransition ();
				while (enterTransition.MoveNext ()) {
					yield return null;
				}
			}
			
			this.isStateSwitching = false;
			yield break;
		}
	}
}
