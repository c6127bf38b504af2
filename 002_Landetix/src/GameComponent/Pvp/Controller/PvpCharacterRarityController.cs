/*
 * Shows a rarity value as enabled star sprites. It can shift the row sideways so the lit stars
 * stay centred on the starting position.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterRarityController : GameBehaviour {
		[SerializeField] private UISprite[] rairtyStarSprites;

		[SerializeField] private bool alignCenter = false;

		private Vector3 initialLocalPosition;
		
		private bool visible = false;
		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;
				GetComponent<UIWidget>().alpha = value ? 1.0f : 0;
			}
		}

		public void Initialize() {
			// Must run before Setup, because centring offsets from this stored position.
			this.initialLocalPosition = transform.localPosition;
		}

		public new void Setup(uint rarity){
			int index = rairtyStarSprites.Length - 1;
			// Needs at least two stars to measure spacing. Example: five stars at x 0 to 40 give
			// an interval of 10, and rarity 3 gives (5 − 3) × 0.5 × 10 = 10, which moves the three
			// lit stars onto the row's centre.
			if (alignCenter && index > 0) {
				float starInterval = (rairtyStarSprites[index].transform.localPosition.x
				                      - rairtyStarSprites[0].transform.localPosition.x) / index;
				float offset = ((index + 1) - (long)rarity) * 0.5f * starInterval;
				Vector3 newLocalPos = initialLocalPosition;
				newLocalPos.x += offset;
				transform.localPosition = newLocalPos;
			}

			for (int i = 0; i <= index; i++) {
				// Lights stars up to the rarity value, so rarity 0 lights none and a value above
				// the star count lights all of them.
				rairtyStarSprites [i].enabled = (i + 1 <= (int)rarity) ? true : false;
			}
		}
	}
}
