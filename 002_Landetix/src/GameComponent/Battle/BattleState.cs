using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Event payload sent to a state; ID says which event it is.
	/// </summary>
	public class BattleStateEvParam
	{
		public int ID;
	}

	/// <summary>
	/// One state of a BattleStateMachine; a component on the machine's GameObject, named by stateName.
	/// </summary>
	public class BattleState : GameBehaviour
	{
		protected string stateName = string.Empty;
		private IEnumerator coroutine;

		public string StateName { get { return stateName; } }
		public BattleStateMachine StateMachine { get; private set; }

		public bool IsA<T>() where T : BattleState
		{
			return this is T;
		}

		public void Initialize(BattleStateMachine machine)
		{
			StateMachine = machine;
			OnInitialize();
		}

		public void BeginState(string previousState)
		{
			OnBeginState(previousState);
			coroutine = Coroutine();
			if (coroutine != null) {
				StartCoroutine(coroutine);
			}
			OnCreateCorutine();
		}

		public void EndState(string nextState)
		{
			OnStopCorutine();
			if (coroutine != null) {
				StopCoroutine(coroutine);
				coroutine = null;
			}
			OnEndState(nextState);
		}

		/// <summary>Makes this state the machine's current one.</summary>
		public void GotoThis()
		{
			StateMachine.Goto(this);
		}

		/// <summary>Whether this state takes the event with this id; SendEvent is only called when true.</summary>
		public virtual bool DoHandleEvent(int eventID)
		{
			return false;
		}

		public bool SendEvent(BattleStateEvParam ev)
		{
			return HandleEvent(ev);
		}

		protected virtual bool HandleEvent(BattleStateEvParam ev)
		{
			return false;
		}

		protected virtual void OnInitialize() { }
		protected virtual void OnBeginState(string previousState) { }
		protected virtual void OnEndState(string nextState) { }
		protected virtual IEnumerator Coroutine() { return null; }
		protected virtual void OnCreateCorutine() { }
		protected virtual void OnStopCorutine() { }
	}
}
