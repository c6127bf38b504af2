using System.Collections.Generic;

namespace Landetix.GameComponent.Common.StateMachine.WithTransitionTable
{
	/// <summary>
	/// A state machine whose states move only on the transitions registered in each state's table:
	/// Trigger looks the event up in the current state's table and, when found, enters the target;
	/// an event with no transition from the current state is ignored.
	/// </summary>
	public class Fsm<TOwner, TEvent>
	{
		private readonly TOwner owner;

		private readonly List<FsmState<TOwner, TEvent>> states = new List<FsmState<TOwner, TEvent>>();

		public FsmState<TOwner, TEvent> CurrentState { get; private set; }

		public Fsm(TOwner owner)
		{
			this.owner = owner;
		}

		public void AddState(FsmState<TOwner, TEvent> state)
		{
			if (!states.Contains(state))
			{
				states.Add(state);
			}
		}

		public void Start(FsmState<TOwner, TEvent> initialState)
		{
			ChangeState(initialState);
		}

		public void Trigger(TEvent eventType)
		{
			if (CurrentState == null)
			{
				return;
			}
			FsmState<TOwner, TEvent> next = CurrentState.GetTransition(eventType);
			if (next != null && states.Contains(next))
			{
				ChangeState(next);
			}
		}

		public void Update()
		{
			if (CurrentState != null)
			{
				CurrentState.Update(owner);
			}
		}

		private void ChangeState(FsmState<TOwner, TEvent> next)
		{
			CurrentState = next;
			next.Enter(owner);
		}
	}
}
