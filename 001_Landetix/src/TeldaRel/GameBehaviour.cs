using System;
using UnityEngine;

namespace TeldaRel
{
	/// <summary>
	/// The framework's base of scripts: tells who listens when the script is destroyed.
	/// </summary>
	public class GameBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Raised with this script when it is destroyed, by the OnDestroy of the script's class.
		/// </summary>
		public event Action<GameBehaviour> DestroyEvent = delegate { };

		protected void NotifyDestroyed()
		{
			DestroyEvent(this);
		}
	}
}
