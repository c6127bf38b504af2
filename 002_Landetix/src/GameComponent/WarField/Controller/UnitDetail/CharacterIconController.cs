/*
 * Draws one character icon, either as an empty frame or as a filled frame with thumbnail,
 * attribute mark, rarity stars, an optional life count and a defeated mark. Initialize must come
 * before Setup: it stores the resource cache and the two display flags, and finds the attribute
 * and rarity controllers on this object or its children. Setup then picks the frame by whether a
 * character is given.
 */
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class CharacterIconController : GameBehaviour {
		[SerializeField]
		private GameObject					frameRootGameObject;
		[SerializeField]
		private GameObject					emptyFrameRootGameObject;
		[SerializeField]
		private UI2DSprite					characterSprite;
		[SerializeField]
		private UISprite					defeatedIConSprite;
		
		[SerializeField]
		private GameObject					emptyLabelGameObject;
		
		[SerializeField]
		private UILabel						lifeLabel;
		
		private RarityStarSetController		rarityStarSetController;
		
		private AttributeController			attributeController;
		
		private bool						enableDefeatedIndication;
		private bool						enableEmptyLabel;
		
		private IResourceCache				resourceCache;
		
		public void Initialize (WarFieldController warFieldController, bool enableDefeatedIndication, bool enableEmptyLabel) {
			this.resourceCache	= warFieldController.ResourceCache;
			
			rarityStarSetController	= base.GetComponentInChildren<RarityStarSetController>();
			attributeController		= base.GetComponentInChildren<AttributeController>();
		
			this.enableDefeatedIndication	= enableDefeatedIndication;
			this.enableEmptyLabel			= enableEmptyLabel;
		}
		
		/// <summary>
		/// Same as the overload above, for callers that hold a resource cache but no
		/// WarFieldController.
		/// </summary>
		public void Initialize (IResourceCache resourceCache, bool enableDefeatedIndication, bool enableEmptyLabel) {
			this.resourceCache	= resourceCache;
			
			rarityStarSetController	= base.GetComponentInChildren<RarityStarSetController>();
			attributeController		= base.GetComponentInChildren<AttributeController>();
		
			this.enableDefeatedIndication	= enableDefeatedIndication;
			this.enableEmptyLabel			= enableEmptyLabel;
		}
		
		
		public void Setup (Landetix.GameComponent.WarField.Model.ICharacter character) {

			// A null character shows only the empty frame; the empty label, if present, follows
			// the enableEmptyLabel flag.
			if (character == null) {
				frameRootGameObject.SetActive(false);
				emptyFrameRootGameObject.SetActive(true);

				if (emptyLabelGameObject != null) {
					if (enableEmptyLabel) {
						emptyLabelGameObject.SetActive(true);
					} else {
						emptyLabelGameObject.SetActive(false);
					}
				}
			} else {
				frameRootGameObject.SetActive(true);
				emptyFrameRootGameObject.SetActive(false);

				// The thumbnail is loaded by character ID through the cache given to Initialize.
				CharacterSpriteHelper spriteHelper = new CharacterSpriteHelper(resourceCache);
				
				spriteHelper.LoadThumbnail(characterSprite, character.CharacterID);
				attributeController.Setup(character);
				rarityStarSetController.Setup(character.Rarity);
				
				
				// A character counts as defeated only with zero current life and only when
				// defeated indication was enabled. A defeated icon gets the mark and a red tint of
				// (1, 0.5, 0.5).
				bool isDefeated = false;
				if (enableDefeatedIndication) {
					isDefeated = (character.CurrentLife == 0);
				}
				
				if (defeatedIConSprite != null) {
					defeatedIConSprite.gameObject.SetActive(isDefeated);
				}
				characterSprite.color = isDefeated ? new Color(1.0f, 0.5f, 0.5f, 1.0f) : Color.white;
				
				if (lifeLabel != null) {
					lifeLabel.text = character.CurrentLife.ToString();
				}
			}
		}
	}
}
