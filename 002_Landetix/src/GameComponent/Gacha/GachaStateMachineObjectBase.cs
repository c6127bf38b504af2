using System;
using System.Collections.Generic;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// A gacha object driven by a StateMachine. Subclasses add one state to stateList per value of
	/// their State enum, in declaration order, then create stateMachine; ChangeState picks the
	/// state at the enum value's index, and Update runs the current state every frame.
	/// </summary>
	public class GachaStateMachineObjectBase<T, TState> : GachaObjectBase where TState : struct
	{
		protected List<State<T>> stateList = new List<State<T>>();

		protected StateMachine<T> stateMachine;

		public void ChangeState(TState state)
		{
			if (stateMachine != null)
			{
				stateMachine.ChangeState(stateList[Convert.ToInt32(state)]);
			}
		}

		public bool IsCurrentState(TState state)
		{
			return stateMachine != null && stateMachine.CurrentState() == stateList[Convert.ToInt32(state)];
		}

		protected virtual void Update()
		{
			if (stateMachine != null)
			{
				stateMachine.Update();
			}
		}
	}
}
