/*
 * Points this object's sprite at the mark named after the character's attribute ID and tints it;
 * the one-argument overload uses white, which leaves it untinted.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class AttributeController : GameBehaviour {
		public void Setup (Landetix.GameComponent.WarField.Model.ICharacter character) {
			this.Setup(character, Color.white);
		}
		
		public void Setup (Landetix.GameComponent.WarField.Model.ICharacter character, Color colorMult) {
			UISprite sprite		= base.GetComponent<UISprite>();
			sprite.spriteName	= string.Format("AttributeMark{0}", character.AttributeID);
			sprite.color		= colorMult;
		}
	}
}
