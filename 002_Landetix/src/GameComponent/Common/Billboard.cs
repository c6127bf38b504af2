using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Turns its object to face the same way as the target camera every frame, so a flat item
	/// always shows its face; nothing turns while no camera is set.
	/// </summary>
	public class Billboard : GameBehaviour
	{
		public Camera targetCamera;

		private void LateUpdate()
		{
			if (targetCamera != null)
			{
				transform.rotation = targetCamera.transform.rotation;
			}
		}
	}
}
