/*
 * Fills a unit's detail panel around its main character: a masked bust-up picture, the name and
 * its shadow, total max life, passive skill, localized unit ID, defeated state, attribute, clan,
 * rarity, capture marker and abnormal-state attacks. It then hands the whole unit to the
 * sub-character panel. Initialize must come first, as Setup uses the resource cache and defeated
 * flag it stores and the sub-character slots it builds.
 */
using UnityEngine;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library.Resource;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class UnitDetailController : GameBehaviour {
		[SerializeField]
		private UI2DSprite						mainCharacterSprite;
		[SerializeField]
		private Texture2D						bustUpMaskTexture;
		[SerializeField]
		private UILabel							mainCharacterNameLabel;
		[SerializeField]
		private UILabel							mainCharacterNameShadowLabel;
		[SerializeField]
		private UISprite						mainCharacterDefeatedIconSprite;
		[SerializeField]
		private AttributeController				mainCharacterAttributeController;
		[SerializeField]
		private ClanController					mainCharacterClanController;
		[SerializeField]
		private RarityStarSetController			mainCharacterRaritySetContoller;
		[SerializeField]
		private CaptureController				mainCharacterCaptureController;
		[SerializeField]
		private AbnormalStateAttackSetController	abnormalStateAttackSetController;

		[SerializeField]
		private UILabel							lifeLabel;
		[SerializeField]
		private UILabel							passiveSkillLabel;
		
		[SerializeField]
		private UILabel							unitIDLabel;
		
		[SerializeField]
		private UISprite						unitIDSprite;
		 
		[SerializeField]
		private SubCharacterController			subCharacterController;
	
		private bool							enableDefeatedIndication;
	
		
		private IResourceCache					resourceCache;
		
		
		/// <summary>
		/// Sets only the alpha of the bust-up picture and marks it changed so NGUI redraws it; a
		/// later Setup resets alpha to 1.
		/// </summary>
		public float MainCharacterAlpha {
			set {
				Color c	= mainCharacterSprite.color;
				c.a		= value;
				mainCharacterSprite.color = c;
				mainCharacterSprite.MarkAsChanged();
			}
		}
		
		public void Initialize (WarFieldController warFieldController, bool enableDefeatedIndication, bool enableEmptyLabel) {
			this.enableDefeatedIndication	= enableDefeatedIndication;
			
			this.resourceCache	= warFieldController.ResourceCache;
			
			subCharacterController.Initialize(warFieldController, enableDefeatedIndication, enableEmptyLabel);
		}
		
		public void Setup (IUnit unit) {
			ICharacter mainCharacter = unit.MainCharacter;

			CharacterSpriteHelper spriteHelper = new CharacterSpriteHelper(resourceCache);
			spriteHelper.LoadBustUpWithMask(mainCharacterSprite, unit.MainCharacter.CharacterID, bustUpMaskTexture);
			
			
			if (mainCharacterNameLabel != null) {
				mainCharacterNameLabel.text	= mainCharacter.Name;
			}

			if (mainCharacterNameShadowLabel != null) {
				mainCharacterNameShadowLabel.text	= mainCharacter.Name;
			}

			// Type effects are turned off while the total max life is read and turned back on
			// afterwards. The label therefore shows the total without them, and the unit is left
			// with effects on.
			unit.UpdateCharacterTypeEffects(false);
			lifeLabel.text = unit.TotalMaxLife().ToString();
			unit.UpdateCharacterTypeEffects(true);

			TraitPassiveSkill passiveSkill		= mainCharacter.Trait.PassiveSkill;
			if (passiveSkill != null) {
				passiveSkillLabel.text			= passiveSkill.Name;
			} else {
				// A main character without a passive skill gets an empty label rather than keeping
				// the previous unit's text.
				passiveSkillLabel.text			= string.Empty;
			}
			
			if (unitIDSprite != null) {
				unitIDSprite.spriteName = string.Format("UnitIDLabel{0}", unit.UnitID.ToString());
			}
			
			if (unitIDLabel != null) {
				int rawValue		= unit.UnitID;
				string rawString	= rawValue.ToString();
				
				List<string>	tmpStrArray	= new List<string>();
				
				// Ten is one localized word. Other IDs are built digit by digit: 23 becomes the
				// "number.2" text followed by the "number.3" text, and digits with no text are
				// dropped.
				if (rawValue == 10) {
					tmpStrArray.Add( TeldaRel.Localize.Text.Get("number.10") );
				} else {
					foreach (char numChar in rawString) {
						string tmpStr	= TeldaRel.Localize.Text.Get(string.Format("number.{0}", numChar.ToString()));
						if (tmpStr != null) {
							tmpStrArray.Add(tmpStr);
						}
					}
					
					// if rawValue is between 11 and 19, it should be replaced and localized as just "dai-ju"
					if (10 < rawValue && rawValue < 20) {
						tmpStrArray[0]	= TeldaRel.Localize.Text.Get("number.10");
					}
				}
				// The joined digit texts are passed as the argument of the "war_field.unit_id"
				// text.
				string	unitIDStr		= TeldaRel.Localize.Text.Get("war_field.unit_id", string.Join("", tmpStrArray.ToArray()));
			
				unitIDLabel.text		= unitIDStr;
			}
			
			// Defeated counts only when indication is enabled and the main character's current
			// life is zero. The same tint then goes to the picture, name, attribute mark and
			// rarity stars, but not to the shadow name.
			bool isDefeated = false;
			if (enableDefeatedIndication && mainCharacter.CurrentLife == 0) {
				isDefeated = true;
			}
			
			if (mainCharacterDefeatedIconSprite != null) {
				mainCharacterDefeatedIconSprite.gameObject.SetActive(isDefeated);
			}
			
			Color color					= isDefeated ? new Color(1.0f, 0.5f, 0.5f, 1.0f) : Color.white;
			
			mainCharacterSprite.color	= color;
			if (mainCharacterNameLabel != null) {
				mainCharacterNameLabel.color	= color;
			}
			
			mainCharacterAttributeController.Setup(mainCharacter, color);
			if (mainCharacterClanController != null) {
				mainCharacterClanController.Setup(mainCharacter.Clan, unit.Side);
			}
			mainCharacterRaritySetContoller.Setup(mainCharacter.Rarity, color);
			
			if (mainCharacterCaptureController != null) {
				mainCharacterCaptureController.Setup(mainCharacter);
			}
			
			if (abnormalStateAttackSetController != null) {
				abnormalStateAttackSetController.Setup(unit.AbnormalStateAttacks);
			}
			
			// The sub-character slots show every character of the unit except the main one.
			subCharacterController.Setup(unit);
		}
	}
}
