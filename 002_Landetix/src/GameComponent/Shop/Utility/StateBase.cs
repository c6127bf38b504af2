/*
 * Base for a StateMachine state: a name used to look the state up, plus enter and exit transitions
 * run as coroutines.
 */
using System.Collections;

namespace Landetix.GameComponent.Shop.Utility
{
	public abstract class StateBase
	{
		public abstract string StateName
		{
			get;
		}

		public abstract IEnumerator OnEnterTransition();

		public abstract IEnumerator OnExitTransition();
	}
}
