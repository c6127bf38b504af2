/*
 * Adds an enum-driven state machine to BbsObject. An enum value's integer conversion indexes
 * stateList, and Update ticks the machine whenever it is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// ステートのあるBbsオブジェクト
	/// </summary>
	public abstract class BbsStatefulObject<T, TEnum> : BbsObject where T : class where TEnum : IConvertible
	{
		#region vars
		//ステートマシーン
		protected StateMachine<T> stateMachine;
		protected List<Landetix.GameComponent.Common.State<T>> stateList =
			new List<Landetix.GameComponent.Common.State<T>>();
		#endregion

		#region Public Methods
		public override void Initialize()
		{
		}

		public virtual void ChangeState(TEnum state)
		{
			// Does nothing until a subclass assigns stateMachine, and skips re-entering the
			// current state.
			if (stateMachine == null || IsCurrentState(state)) return;

			BbsUtil.ColoredDebugLog(this.GetType().Name + " State -> [ " + state.ToString() + " ]", "white");

			// stateList needs a state at every index the enum produces; for example, an enum value
			// of 2 needs at least three entries.
			stateMachine.ChangeState(stateList[state.ToInt32(null)]);
		}

		public virtual bool IsCurrentState(TEnum state)
		{
			if (stateMachine == null) return false;

			return stateMachine.CurrentState() == stateList[state.ToInt32(null)];
		}
		#endregion

		#region MonoBehaviour
		protected override void Start()
		{
		}

		protected override void Update()
		{
			if (stateMachine != null) stateMachine.Update();
		}
		#endregion
	}
}
