namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Runs an owner's states one at a time: ChangeState exits the current state and enters the
	/// next; Update executes the current one.
	/// </summary>
	public class StateMachine<T>
	{
		private readonly T owner;

		private State<T> currentState;

		public StateMachine(T owner)
		{
			this.owner = owner;
		}

		public State<T> CurrentState()
		{
			return currentState;
		}

		public void ChangeState(State<T> state)
		{
			if (currentState != null)
			{
				currentState.Exit(owner);
			}
			currentState = state;
			if (currentState != null)
			{
				currentState.Enter(owner);
			}
		}

		public void Update()
		{
			if (currentState != null)
			{
				currentState.Execute(owner);
			}
		}
	}
}
