/*
 * Shows up to three abnormal-state attack icons under a header. Start collects the child sprites
 * AbnormalState1 to AbnormalState3, so Setup must run after Start. Setup then turns each sprite on
 * with the icon for the matching list entry, or turns it off.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class AbnormalStateAttackSetController : GameBehaviour {
		/// <summary>
		/// A missing child sprite is skipped in Start, so the list may hold fewer sprites than
		/// this.
		/// </summary>
		private static int maxCount = 3;
		
		[SerializeField]
		private UISprite										headerSprite;
		private List<UISprite>									sprites;
		
		protected void Start () {
			sprites					= new List<UISprite>();
			
			for (int i = 1; i <= maxCount; i++) {
				Transform t					= base.transform.FindChild(string.Format("AbnormalState{0}", i.ToString()));
				if (t == null) {
					continue;
				}
				UISprite sprite				= t.GetComponent<UISprite>();
				sprites.Add(sprite);
			}
		}
		
		public void Setup (List<AbnormalStateID> abnomalStateAttacks) {
			if (abnomalStateAttacks == null) {
				headerSprite.gameObject.SetActive(false);
			} else {
				headerSprite.gameObject.SetActive(true);
			}
			
			// Index of the last entry to show. An empty list gives -1, which hides every sprite
			// while the header stays on, and entries beyond the sprite count are ignored.
			int setCount = abnomalStateAttacks == null ? 0 : abnomalStateAttacks.Count - 1;
			for (int i = 0; i <= sprites.Count - 1; i++) {
				UISprite sprite = sprites[i];
				
				if (abnomalStateAttacks == null) {
					sprite.gameObject.SetActive(false);
				} else if (i <= setCount) {
					sprite.gameObject.SetActive(true);

					AbnormalStateID abnormalStateID = abnomalStateAttacks[i];
					string name = string.Format("AbnormalStateIcon{0}", (int)abnormalStateID);
					sprite.spriteName = name;
				} else {
					sprite.gameObject.SetActive(false);	
				}
			}
		}
	}
}
