/*
 * Shows or hides the PvP vignette through Visible, which sets the AnimatedAlpha component's alpha
 * to 1 or 0; Initialize does nothing.
 */
namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpVignettingController : GameBehaviour
	{
		[UnityEngine.SerializeField] private UISprite[] vignettingSprites;
		private bool visible;

		public bool Visible
		{
			get { return this.visible; }
			set
			{
				this.visible = value;
				this.GetComponent<AnimatedAlpha>().alpha = value ? 1f : 0f;
			}
		}

		public void Initialize() {}
	}
}
