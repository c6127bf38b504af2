/*
 * Builds one character thumbnail for the limit break result. Initialize stores the view model,
 * enables as many rarity stars as the rarity value and loads the thumbnail and its mask from the
 * resource cache into a newly created material. It then picks the attribute sprite by a name built
 * from the attribute ID.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Library.Resource;
using Landetix.Model.WarFieldResult;

namespace Landetix.GameComponent.WarFieldResult {
    /// <summary>
    /// キャラクターサムネ
    /// </summary>
    public class LimitBreakCharacterIcon : GameBehaviour {

        [SerializeField]
        private UI2DSprite characterSprite;
        [SerializeField]
        private UISprite attributeSprite;
        [SerializeField]
        private List<UISprite> rarityStarSprites;

        private LimitBreakResultUserCharacterViewModel limitBreakCharacterViewModel;

        public LimitBreakCharacterIcon() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="resourceCache"></param>
        /// <param name="friendCharacterModel"></param>
        public void Initialize(
            IResourceCache resourceCache,
            LimitBreakResultUserCharacterViewModel friendCharacterModel)
        {
            this.limitBreakCharacterViewModel = friendCharacterModel;
            SetupRarity(limitBreakCharacterViewModel.Rarity);
            LoadThumbnail(resourceCache, limitBreakCharacterViewModel.CharacterID);
            // The sprite name is the prefix plus the ID, so AttributeID 2 selects
            // "AttributeMark2".
            attributeSprite.spriteName = string.Format("AttributeMark{0}", limitBreakCharacterViewModel.AttributeID);
        }

        /// <summary>
        /// レアリティの設定
        /// </summary>
        /// <param name="rarity"></param>
        private void SetupRarity(uint rarity) {
            // Enables the first `rarity` stars and disables the rest. With five stars and rarity
            // 3, indices 0 to 2 show and 3 and 4 hide. Rarity 0 hides every star, and a rarity
            // above the list count shows them all.
            for (int i = 0; i < rarityStarSprites.Count; i++) {
                rarityStarSprites[i].enabled = i < rarity;
            }
        }

        /// <summary>
        /// サムネイルの貼り付け
        /// </summary>
        /// <param name="resourceCache"></param>
        /// <param name="characterID"></param>
        private void LoadThumbnail(IResourceCache resourceCache, uint characterID) {
            // A new material is built on each call from the sprite's current shader. It is
            // assigned at the end even if one or both textures failed to load.
            Material material = new Material(characterSprite.shader);
            {
                string path = Path.Character.Thumbnail(characterID);
                Texture2D texture = resourceCache.GetResource<Texture2D>(path);
                if (texture == null) {
                    Debug.LogWarning("No texture loaded: " + path);
                } else {
                    Rect rect = new Rect(0, 0, texture.width, texture.height);
                    // The sprite uses the whole texture with a centred pivot and 100 pixels per
                    // unit. The same texture also fills the material's _MainTex slot.
                    Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);
                    characterSprite.sprite2D = sprite;
                    material.SetTexture("_MainTex", texture);
                }
            }
            {
                string path = Path.Character.ThumbnailMask(characterID);
                Texture2D texture = resourceCache.GetResource<Texture2D>(path);
                if (texture == null) {
                    // A missing mask only logs a warning and leaves _MaskTex unset on the new
                    // material.
                    Debug.LogWarning("No texture loaded: " + path);
                } else {
                    material.SetTexture("_MaskTex", texture);
                }
            }
            characterSprite.material = material;
        }
    }
}
