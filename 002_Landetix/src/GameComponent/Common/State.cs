namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// One state of an owner's StateMachine: entered when the machine changes to it, executed each
	/// machine update while current, exited when the machine changes away.
	/// </summary>
	public abstract class State<T>
	{
		public virtual void Enter(T owner)
		{
		}

		public virtual void Execute(T owner)
		{
		}

		public virtual void Exit(T owner)
		{
		}
	}
}
