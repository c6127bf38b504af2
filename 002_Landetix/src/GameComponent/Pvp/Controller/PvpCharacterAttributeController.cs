/*
 * Shows one PvP attribute icon by mapping an attribute ID to a sprite name, and fades the whole
 * widget in or out through Visible.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterAttributeController : GameBehaviour {
		[SerializeField] private UISprite attributeIconSprite;
		
		private bool visible = false;
		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;
				// Visibility is only the alpha of the UIWidget on this object; the object stays
				// active.
				GetComponent<UIWidget>().alpha = value ? 1.0f : 0;
			}
		}

		public void Initialize() {
		}

		public new void Setup(uint attributeID){
			string spriteName = null;
			switch (attributeID) {
				case 2:
					spriteName = "Spear";
					break;
				case 3:
					spriteName = "Horse";
					break;
				case 4:
					spriteName = "Bow";
					break;
				case 5:
					spriteName = "Gun";
					break;
				default:
					break;
			}
			
			// Only IDs 2 to 5 get a name, for example 4 gives "PvpIconHBow". Any other ID leaves
			// the name null, and null is assigned to the sprite.
			if (spriteName != null) {
				spriteName = "PvpIconH" + spriteName;
			}
			this.attributeIconSprite.spriteName = spriteName;
		}
	}
}
