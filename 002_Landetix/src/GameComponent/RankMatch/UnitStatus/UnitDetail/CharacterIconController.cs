/*
 * Renders a character thumbnail frame. It either shows an empty frame for a null character, or
 * loads the character's thumbnail through the cached resource manager and sets up its attribute
 * and rarity stars. Initialize must run before Setup: it fetches the resource cache and child
 * controllers and stores two flags. One flag controls whether a zero-life character is shown as
 * defeated, and the other whether the empty label appears.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Controller.UnitDetail;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library.Resource;
using UnityEngine;
using Landetix.GameComponent.WarField.Helper;


namespace Landetix.GameComponent.RankMatch.UnitStatus.UnitDetail
{
	public class CharacterIconController : GameBehaviour
	{
		[SerializeField] GameObject frameRootGameObject;
		[SerializeField] GameObject emptyFrameRootGameObject;
		[SerializeField] UI2DSprite characterSprite;

		[SerializeField] UISprite defeatedIConSprite;
		[SerializeField] GameObject emptyLabelGameObject;

		RarityStarSetController rarityStarSetController;
		AttributeController attributeController;

		bool enableDefeatedIndication;
		bool enableEmptyLabel;

		IResourceCache resourceCache;

		public void Initialize( bool enableDefeatedIndication, bool enableEmptyLabel )
		{
			// Setup needs this cache to build the CharacterSpriteHelper that loads thumbnails.
			resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;
			rarityStarSetController = GetComponentInChildren<RarityStarSetController>();
			attributeController = GetComponentInChildren<AttributeController>();
			this.enableDefeatedIndication = enableDefeatedIndication;
			this.enableEmptyLabel = enableEmptyLabel;
		}

		public void Setup( ICharacter character )
		{
			if( character == null )
			{
				frameRootGameObject.SetActive( false );
				emptyFrameRootGameObject.SetActive( true );

				// The empty label is optional. When it exists, it is shown only if Initialize
				// enabled it and hidden otherwise.
				if( emptyLabelGameObject != null && enableEmptyLabel )
				{
					emptyLabelGameObject.SetActive( true );
				}
				else if( emptyLabelGameObject != null )
				{
					emptyLabelGameObject.SetActive( false );
				}

				return;
			}
			else
			{
				frameRootGameObject.SetActive( true );
				emptyFrameRootGameObject.SetActive( false );
			}

			var characterSpriteHelper = new CharacterSpriteHelper( resourceCache );
			characterSpriteHelper.LoadThumbnail( characterSprite, character.CharacterID );

			attributeController.Setup( character );
			rarityStarSetController.Setup( character.Rarity );

			// A character counts as defeated only when the indication is enabled and CurrentLife
			// is exactly 0. Otherwise the thumbnail stays white.
			var isDefeated = false;
			if( enableDefeatedIndication )
			{
				isDefeated = character.CurrentLife == 0;
			}

			// The defeated icon is optional, while the red tint of (1, 0.5, 0.5) still applies to
			// defeated characters.
			if( defeatedIConSprite != null )
			{
				defeatedIConSprite.gameObject.SetActive( isDefeated );
			}

			characterSprite.color = isDefeated ? new Color( 1f, 0.5f, 0.5f, 1 ) :  Color.white;
		}
	}
}
