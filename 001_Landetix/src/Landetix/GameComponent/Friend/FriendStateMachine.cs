/*
 * Holds one current state; changing state runs Exit on the old state, then Enter on the new one,
 * and each Update runs Execute on the current state.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.TransactionObject;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Friend
{
	public class FriendStateMachine<T>
	{
		private FriendState<T> prevState;
		public FriendStateMachine()
		{
			prevState = null;
			CurrentState = null;
		}

		public FriendState<T> CurrentState { get; private set; }

		public string CurrentStateName
		{
			get 
			{
				if (CurrentState != null)
				{
					return CurrentState.Name;
				}
				// An empty name means no state has been set yet.
				return string.Empty;
			}
		}

		public void ChangeState ( FriendState<T> state )
		{
			prevState = CurrentState;
			
			if (prevState != null)
			{
				prevState.Exit();
			}
			
			CurrentState = state;
			
			// Passing null throws here, after the previous state has already run Exit.
			CurrentState.Enter();
		}
		
		public void Update()
		{
			if (CurrentState != null)
			{
				CurrentState.Execute();
			}
		}
	}
}
