/*
 * Shows or hides the overlay texture through its alpha, leaving the GameObject active.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOverlayController : GameBehaviour
	{
		[SerializeField]
		private UITexture overlayTexture;

		public void Initialize()
		{
		}

		public void Show()
		{
			overlayTexture.alpha = 1;
		}

		public void Hide()
		{
			overlayTexture.alpha = 0;
		}
	}
}
