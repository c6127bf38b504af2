using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Base of every object the gacha controllers spawn: they call Initialize once, Close to start
	/// the out animation, and poll IsClosed until it has finished. While a purchase is sent, all
	/// the buttons of every object are disabled.
	/// </summary>
	public class GachaObjectBase : MonoBehaviour
	{
		protected bool isClosed;

		public bool IsClosed
		{
			get { return isClosed; }
			set { isClosed = value; }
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

		/// <summary>
		/// Enables or disables every button below this object, hidden ones included.
		/// </summary>
		public void EnableAllButton(bool isEnable)
		{
			foreach (UIButton button in GetComponentsInChildren<UIButton>(true))
			{
				button.isEnabled = isEnable;
			}
		}
	}
}
