/*
 * Shows a row of rarity stars. Init collects children RarityStar1, RarityStar2 and so on up to the
 * first missing number, and Setup turns on every star whose number is at most the rarity.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class RarityStarSetController : GameBehaviour {
		private Dictionary<uint, UISprite>		spriteByRarity;
		
		public RarityStarSetController () {
		}
		
		protected void Start () {
			if (spriteByRarity == null) {
				this.Init();
			}
		}
		
		private void Init () {
			spriteByRarity	= new Dictionary<uint, UISprite>();
			
			uint rarity	= 1;
			while (true) {
				Transform t	= base.transform.FindChild(string.Format("RarityStar{0}", rarity.ToString()));
				if (t == null) {
					break;
				}
				
				UISprite sprite = t.GetComponent<UISprite>();
				spriteByRarity.Add(rarity, sprite);
				rarity++;
			}
		}
		
		public void Setup (uint rarity) {
			this.Setup(rarity, Color.white);
		}
		
		/// <summary>
		/// Runs Init itself when called before Start. With five stars and rarity 3, stars 1 to 3
		/// are shown and tinted and 4 and 5 are hidden; rarity 0 hides all of them.
		/// </summary>
		public void Setup (uint rarity, Color colorMult) {
			if (spriteByRarity == null) {
				this.Init();
			}
			
			foreach (KeyValuePair<uint, UISprite> kv in spriteByRarity) {
				if (rarity >= kv.Key) {
					kv.Value.enabled	= true;
					kv.Value.color		= colorMult;
				} else {
					kv.Value.enabled	= false;
				}
			}
		}
	}
}
