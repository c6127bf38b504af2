/*
 * Abstract inventory state with a name and coroutine enter and exit transitions that subclasses
 * supply.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Inventory.Utility
{
	public abstract class InventoryStateBase
	{
		public abstract string StateName
		{
			get;
		}

		public abstract IEnumerator OnEnterTransition();
		public abstract IEnumerator OnExitTransition();
	}
}
