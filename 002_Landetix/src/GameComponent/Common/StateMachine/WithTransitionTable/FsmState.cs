using System.Collections.Generic;

namespace Landetix.GameComponent.Common.StateMachine.WithTransitionTable
{
	/// <summary>
	/// One state of an Fsm: its transition table maps an event to the next state; Enter runs when
	/// the machine moves into it, Update on every frame while it is current.
	/// </summary>
	public abstract class FsmState<TOwner, TEvent>
	{
		private readonly Dictionary<TEvent, FsmState<TOwner, TEvent>> transitions = new Dictionary<TEvent, FsmState<TOwner, TEvent>>();

		public void AddTransition(TEvent eventType, FsmState<TOwner, TEvent> next)
		{
			transitions[eventType] = next;
		}

		public FsmState<TOwner, TEvent> GetTransition(TEvent eventType)
		{
			FsmState<TOwner, TEvent> next;
			return transitions.TryGetValue(eventType, out next) ? next : null;
		}

		public virtual void Enter(TOwner owner)
		{
		}

		public virtual void Update(TOwner owner)
		{
		}
	}
}
