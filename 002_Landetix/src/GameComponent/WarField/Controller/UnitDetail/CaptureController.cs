/*
 * Shows this object's sprite and label only when the character's game object carries a CaptureRate
 * with a nonzero Rate. A missing component counts as not capturable, and either widget may be
 * absent.
 */
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Character;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class CaptureController : GameBehaviour {
		public void Setup (Landetix.GameComponent.WarField.Model.ICharacter character) {
			CaptureRate captureRate = character.GetGameObject().GetComponent<CaptureRate>();
			
			bool isCapturable = (captureRate != null && captureRate.Rate != 0);
			
			UISprite sprite	= base.GetComponent<UISprite>();
			if (sprite != null) {
				sprite.enabled		= isCapturable;
			}
			
			UILabel label = base.GetComponent<UILabel>();
			if (label != null ) {
				label.enabled		= isCapturable;
			}
		}
	}
}
