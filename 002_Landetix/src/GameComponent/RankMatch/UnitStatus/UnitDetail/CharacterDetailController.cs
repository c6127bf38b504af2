/*
 * Fills a character detail panel from an ICharacter and a side number. The panel holds the icon,
 * name, clan, abnormal-state attacks, life and stat labels, stat rank icons, a helper badge and a
 * side-specific base sprite. Initialize must run before Setup, because it configures the icon
 * controller and records the badge's authored width. A null character hides the whole panel.
 */
using Landetix.GameComponent.WarField.Controller.UnitDetail;
using Landetix.GameComponent.WarField.Model;
using UnityEngine;


namespace Landetix.GameComponent.RankMatch.UnitStatus.UnitDetail
{
	public class CharacterDetailController : GameBehaviour
	{
		[SerializeField] CharacterIconController characterIconController;
		[SerializeField] UILabel characterNameLabel;
		[SerializeField] ClanController clanController;

		[SerializeField] CaptureController characterCaptureController;
		[SerializeField] AbnormalStateAttackSetController abnormalStateAttackSetController;

		[SerializeField] UILabel lifeLabel;
		[SerializeField] UILabel atkLabel;
		[SerializeField] UILabel defLabel;
		[SerializeField] UILabel wisLabel;

		[SerializeField] UISprite atkRankSprite;
		[SerializeField] UISprite defRankSprite;
		[SerializeField] UISprite wisRankSprite;

		[SerializeField] UISprite helperCharacterBadgeSprite;
		/// <summary>
		/// Taken from the badge's width in Initialize and restored whenever the character is a
		/// helper.
		/// </summary>
		int helperCharacterBadgeSpriteEnableWidth;
		/// <summary>
		/// The width the badge shrinks to, and is hidden at, for non-helper characters.
		/// </summary>
		[SerializeField] int helperCharacterBadgeSpriteDisableWidth = 4;

		[SerializeField] UISprite baseSprite;

		public void Initialize()
		{
			// Turns the defeated indication on and the empty label off for this panel's icon.
			characterIconController.Initialize( true, false );

			helperCharacterBadgeSpriteEnableWidth = helperCharacterBadgeSprite.width;
		}

		public void Setup( ICharacter character, uint side )
		{
			if( character == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			characterIconController.Setup( character );

			characterNameLabel.text = character.Name;

			clanController.Setup( character.Clan, side );

			abnormalStateAttackSetController.Setup( character.AbnormalStateAttacks );

			// Shows current life over effective life, for example "45/120".
			lifeLabel.text = string.Format( "{0}/{1}", character.CurrentLife, character.EffectiveLife );
			atkLabel.text = character.EffectiveAtk.ToString();
			defLabel.text = character.EffectiveDef.ToString();
			wisLabel.text = character.EffectiveWis.ToString();

			// The rank's Name is appended to a fixed prefix, so a rank named "A" selects
			// "ParameterRankIconA". MakePixelPerfect then resizes the sprite to the new sprite's
			// native size.
			atkRankSprite.spriteName = string.Format( "ParameterRankIcon{0}",  character.AtkRank.Name );
			atkRankSprite.MakePixelPerfect();

			defRankSprite.spriteName = string.Format( "ParameterRankIcon{0}",  character.DefRank.Name );
			defRankSprite.MakePixelPerfect();

			wisRankSprite.spriteName = string.Format( "ParameterRankIcon{0}",  character.WisRank.Name );
			wisRankSprite.MakePixelPerfect();

			if( character.IsHelper )
			{
				helperCharacterBadgeSprite.width = helperCharacterBadgeSpriteEnableWidth;
				helperCharacterBadgeSprite.enabled = true;
			}
			else
			{
				helperCharacterBadgeSprite.width = helperCharacterBadgeSpriteDisableWidth;
				helperCharacterBadgeSprite.enabled = false;
			}

			// The capture controller is optional, so the panel also works without one.
			if( characterCaptureController != null )
			{
				characterCaptureController.Setup( character );
			}

			// Side 2 picks base "2", and every other side value, including 0, picks base "1".
			baseSprite.spriteName = string.Format( "UnitCharacterDetailBase{0}",  ( side == 2 ? "2" : "1" ) );
		}
	}
}
