/*
 * Hidden panel that starts invisible through its AnimatedAlpha; Initialize fills the reset-cache
 * panel's text, and Show makes the panel visible and starts the first prompt.
 */
using System;

namespace Landetix.GameComponent.Title.HiddenCommand
{
	public class HiddenCommandController : GameBehaviour
	{
		[UnityEngine.SerializeField]
		private ResetCachePanelController resetCachePanelController;
		
		private void Awake()
		{
			base.GetComponent<AnimatedAlpha>().alpha = 0f;
		}
		
		public void Initialize()
		{
			this.resetCachePanelController.Initialize();
		}
		
		public void Show(System.Action callback = null)
		{
			base.GetComponent<AnimatedAlpha>().alpha = 1f;
			this.resetCachePanelController.Show(callback);
		}
	}
}
