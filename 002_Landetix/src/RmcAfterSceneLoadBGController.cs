/*
 * Fades a background object in or out over 0.15 seconds with TweenAlpha, or sets it at once,
 * turning it active or inactive.
 */
namespace Landetix
{
	using UnityEngine;

	public class RmcAfterSceneLoadBGController : GameBehaviour
	{
		#region Field

		private const float Duration = 0.15f;

		[SerializeField]
		private GameObject bgGO;
		
		[SerializeField]
		private UISprite sprite;
		#endregion Field

		#region Function

		public void ShowBG()
		{
			this.bgGO.SetActive(true);
			TweenAlpha.Begin(this.bgGO, Duration, 1);
		}
		
		public void ShowBGImmediately()
		{
			this.bgGO.SetActive(true);
			this.sprite.alpha = 1f;
		}

		public void HideBG()
		{
			TweenAlpha tween = TweenAlpha.Begin(this.bgGO, Duration, 0);
			// The object is turned off only when the fade ends, so the fade stays visible.
			tween.AddOnFinished(() =>
			{
				this.bgGO.SetActive(false);
			});
		}

		public void HideBGImmediately()
		{
			this.sprite.alpha = 0f;
			this.bgGO.SetActive(false);
		}

		#endregion Function
	}
}
