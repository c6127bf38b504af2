/*
 * Base for friend-window components driven by a FriendStateMachine. Update forwards each frame to
 * the machine. ChangeState records the previous and current enum values, then switches to the
 * entry of stateList at that enum's integer index. Nothing here fills stateList or creates the
 * machine.
 */
#region Namespace
using System.Collections.Generic;

#endregion

namespace Landetix.GameComponent.Friend
{
	public abstract class FriendWindowStatefulObject<T> : GameBehaviour where T : class
	{
		protected List<FriendState<T>> stateList = new List<FriendState<T>>();
		protected FriendStateMachine<T> stateMachine = null;

		protected FriendWindowState currentEnumState;
		protected FriendWindowState prevEnumState;

		#region Lifecycle
		protected new void Update()
		{
			if (this.stateMachine != null) {
				this.stateMachine.Update();
			}
		}
		#endregion

		#region Internal
		public virtual void Initialize()
		{
		}
		#endregion

		#region Methods
		public void ChangeState(FriendWindowState state)
		{
			// With no machine, the call is ignored and both recorded enum states stay as they
			// were.
			if (this.stateMachine == null) {
				return;
			}

			this.prevEnumState = this.currentEnumState;
			this.currentEnumState = state;
			// stateList must hold states in enum order, because the enum's integer value is the
			// index; a value past the end of the list throws.
			this.stateMachine.ChangeState(this.stateList[(int)state]);
		}
		public bool IsCurrentState(FriendWindowState state)
		{
			return this.currentEnumState == state;
		}
		public bool IsPrevState(FriendWindowState state)
		{
			return this.prevEnumState == state;
		}
		#endregion

	}
} // Namespace
