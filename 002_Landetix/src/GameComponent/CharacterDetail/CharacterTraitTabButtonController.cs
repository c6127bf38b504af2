/*
 * Animates one trait tab button between selected and unselected. The selected sprite slides and
 * fades in or out, and the tappable button is hidden while its tab is selected. An animated
 * selection holds a touch guard until the fade finishes.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterTraitTabButtonController : GameBehaviour
	{
		/// <summary>
		/// Local positions of the selected sprite: x = -3 when shown and x = 10 when hidden.
		/// </summary>
		private static readonly Vector3 selectedSpriteShownPos = new Vector3(-3f, 0f, 0f);
		private static readonly Vector3 selectedSpriteHiddenPos = new Vector3(10f, 0f, 0f);
		
		[SerializeField]
		private GameObject selectedSpriteGO;
		
		[SerializeField]
		private GameObject buttonGO;
		
		public void BecomeSelected(bool immediately = false)
		{
			if (immediately)
			{
				// Zero-duration tweens jump straight to their end values.
				TweenPosition.Begin(selectedSpriteGO, 0f, selectedSpriteShownPos);
				TweenAlpha.Begin(selectedSpriteGO, 0f, 1f);
				
				buttonGO.SetActive(false);
			}
			else
			{
				TweenPosition.Begin(selectedSpriteGO, 0.2f, selectedSpriteShownPos);
				TweenAlpha tweenAlpha = TweenAlpha.Begin(selectedSpriteGO, 0.2f, 1f);
				
				TouchGuardManager.Guard("CharacterTraitTabButtonController.BecomeSelected");
				
				// ev is declared before the lambda so the lambda can remove itself from tweenAlpha
				// once it has run. The touch guard is released and the button hidden only when the
				// 0.2 s fade ends.
				EventDelegate ev = null;
				ev = new EventDelegate(() => {
					TouchGuardManager.Unguard("CharacterTraitTabButtonController.BecomeSelected");
					buttonGO.SetActive(false);
					tweenAlpha.RemoveOnFinished(ev);
				});
				tweenAlpha.SetOnFinished(ev);
			}
		}
		
		public void BecomeUnselected(bool immediately = false)
		{
			// The button becomes tappable at once, before the 0.1 s hide tween ends.
			buttonGO.SetActive(true);
			
			float duration = immediately ? 0f : 0.1f;
			TweenPosition.Begin(selectedSpriteGO, duration, selectedSpriteHiddenPos);
			TweenAlpha.Begin(selectedSpriteGO, duration, 0f);
		}
	}
}
