/*
 * Fills a detail panel for one character of a unit: icon, name, clan, abnormal-state attacks, life
 * as current over effective, effective attack, defence and wisdom with their rank icons, a helper
 * badge, a capture marker and a side-coloured base. Initialize must run before any Setup, since it
 * sets up the icon with defeated indication on and records the badge's width as authored.
 */
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.Clan;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class CharacterDetailController : GameBehaviour {
		[SerializeField]
		private CharacterIconController						characterIconController;
		
		[SerializeField]
		private UILabel										characterNameLabel;
		[SerializeField]
		private ClanController								clanController;
		[SerializeField]
		private CaptureController							characterCaptureController;
		[SerializeField]
		private AbnormalStateAttackSetController			abnormalStateAttackSetController;
		
		[SerializeField]
		private UILabel										lifeLabel;
		[SerializeField]
		private UILabel										atkLabel;
		[SerializeField]
		private UILabel										defLabel;
		[SerializeField]
		private UILabel										wisLabel;
		
		[SerializeField]
		private UISprite									atkRankSprite;
		[SerializeField]
		private UISprite									defRankSprite;
		[SerializeField]
		private UISprite									wisRankSprite;
		
		[SerializeField]
		private UISprite									helperCharacterBadgeSprite;
		[SerializeField]
		private int											helperCharacterBadgeSpriteDisableWidth = 4;
		/// <summary>
		/// Width the badge had before any Setup; it is restored whenever a helper character is
		/// shown.
		/// </summary>
		private int											helperCharacterBadgeSpriteEnableWidth;
		
		[SerializeField]
		private UISprite									baseSprite;
		
		public void Initialize (WarFieldController warFieldController) {
			characterIconController.Initialize(warFieldController, true, false);
			helperCharacterBadgeSpriteEnableWidth = helperCharacterBadgeSprite.width;
		}
		
		public void Setup (ICharacter character, uint side) {
			// A null character hides the whole panel rather than showing an empty one.
			if (character == null) {
				base.gameObject.SetActive(false);
				return;
			}
			
			base.gameObject.SetActive(true);
			
			characterIconController.Setup(character);
			
			characterNameLabel.text			= character.Name;
			clanController.Setup(character.Clan, side);
			
			abnormalStateAttackSetController.Setup(character.AbnormalStateAttacks);
			
			// For example, 35 current and 120 effective life reads "35/120".
			lifeLabel.text					= string.Format("{0}/{1}", character.CurrentLife, character.EffectiveLife);
			atkLabel.text					= character.EffectiveAtk.ToString();
			defLabel.text					= character.EffectiveDef.ToString();
			wisLabel.text					= character.EffectiveWis.ToString();
			
			// Each rank icon is chosen by the rank's Name, then resized to its sprite's native
			// size.
			atkRankSprite.spriteName		= string.Format("ParameterRankIcon{0}", character.AtkRank.Name);
			atkRankSprite.MakePixelPerfect();
			defRankSprite.spriteName		= string.Format("ParameterRankIcon{0}", character.DefRank.Name);
			defRankSprite.MakePixelPerfect();
			wisRankSprite.spriteName		= string.Format("ParameterRankIcon{0}", character.WisRank.Name);
			wisRankSprite.MakePixelPerfect();
			
			if (character.IsHelper) {
				helperCharacterBadgeSprite.width	= helperCharacterBadgeSpriteEnableWidth;
				helperCharacterBadgeSprite.enabled	= true;
			} else {
				// Non-helpers shrink the badge to the configured narrow width, 4 by default, and
				// hide it.
				helperCharacterBadgeSprite.width	= helperCharacterBadgeSpriteDisableWidth;
				helperCharacterBadgeSprite.enabled	= false;
			}
			
			if (characterCaptureController != null) {
				characterCaptureController.Setup(character);
			}
			
			// Side 2 picks the second base; any other side falls back to the first.
			baseSprite.spriteName = string.Format("UnitCharacterDetailBase{0}", ((side == 2) ? "2" : "1"));
		}
	}
}
