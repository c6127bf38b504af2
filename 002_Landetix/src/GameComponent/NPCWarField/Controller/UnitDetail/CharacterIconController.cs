/*
 * Fills a character thumbnail frame. Initialize caches the resource cache and the child rarity and
 * attribute controllers. Setup shows the empty frame for a null character, and otherwise loads the
 * thumbnail, the attribute mark and the rarity stars and marks a defeated character.
 */
using UnityEngine;

using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Library.Resource;
using Landetix.Library;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// キャラクタアイコンを制御するクラス
	/// </summary>
	public class CharacterIconController : GameBehaviour
	{
		[SerializeField]
		GameObject frameRootGameObject = null;
	
		[SerializeField]
		GameObject emptyFrameRootGameObject = null;
	
		[SerializeField]
		UI2DSprite characterSprite = null;

		[SerializeField]
		UISprite defeatedIConSprite = null;

		[SerializeField]
		GameObject emptyLabelGameObject = null;

		RarityStarSetController rarityStarSetController;
		AttributeController attributeController;

		/// <summary>
		/// 戦闘不能を示すアイコンを表示するかどうか
		/// 自部隊の表示では戦闘不能アイコンを表示し
		/// 敵部隊の表示では戦闘不能アイコンを表示しない
		/// </summary>
		bool enableDefeatedIndication;

		/// <summary>
		/// Shows the empty label for a null character; it has no effect when no label object is
		/// assigned.
		/// </summary>
		bool enableEmptyLabel;

		IResourceCache resourceCache;

		/// <summary>
		/// 初期化を行う
		/// </summary>
		/// <param name="warFieldController">戦場コントローラ</param>
		/// <param name="enableDefeatedIndication">戦闘不能を示すアイコンを表示するかどうか</param>
		public void Initialize(WarFieldController warFieldController, bool enableDefeatedIndication, bool enableEmptyLabel = false)
		{
			resourceCache = warFieldController.ResourceCache;
			rarityStarSetController = GetComponentInChildren<RarityStarSetController>();
			attributeController = GetComponentInChildren<AttributeController>();
			this.enableDefeatedIndication = enableDefeatedIndication;
			this.enableEmptyLabel = enableEmptyLabel;
		}

		/// <summary>
		/// キャラクタ情報から表示を変更する
		/// </summary>
		/// <param name="character">キャラクタ</param>
		public void Setup(ICharacter character)
		{
			if(character == null)
			{
				frameRootGameObject.SetActive(false);
				emptyFrameRootGameObject.SetActive(true);

				// The label is shown only when it is assigned and enabled, and hidden otherwise,
				// so an icon set up again does not keep the previous label state.
				if (emptyLabelGameObject != null && enableEmptyLabel) { emptyLabelGameObject.SetActive(true); }
				else if (emptyLabelGameObject != null) { emptyLabelGameObject.SetActive(false); }
			}
			else
			{
				frameRootGameObject.SetActive(true);
				emptyFrameRootGameObject.SetActive(false);

				var spriteHelper = new CharacterSpriteHelper(resourceCache);
				spriteHelper.LoadThumbnail(characterSprite, character.CharacterID);

				attributeController.Setup(character);
				rarityStarSetController.Setup(character.Rarity);

				bool isDefeated = false;
				if(enableDefeatedIndication)
				{
					// A character counts as defeated only at exactly zero life and only when the
					// indication is enabled; otherwise it is drawn normally.
					isDefeated = character.CurrentLife == 0;
				}

				if(defeatedIConSprite != null)
				{
					defeatedIConSprite.gameObject.SetActive(isDefeated);
				}
				// Defeated characters get a reddish tint (red 1, green and blue 0.5); all others
				// are reset to white.
				characterSprite.color = isDefeated ? new Color(1, 0.5f, 0.5f, 1) : Color.white;
			}
		}
	}
}
