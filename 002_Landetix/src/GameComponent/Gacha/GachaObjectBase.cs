using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Base of every object the gacha controllers spawn: they call Initialize once, Close to start
	/// the out animation, and poll IsClosed until it has finished.
	/// </summary>
	public class GachaObjectBase : MonoBehaviour
	{
		protected bool isClosed;

		public bool IsClosed
		{
			get { return isClosed; }
		}

		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Objects without an out animation are closed at once.
		/// </summary>
		public virtual void Close()
		{
			isClosed = true;
		}
	}
}
