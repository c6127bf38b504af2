/*
 * Displays one character's icon: background, frame, attribute mark, rarity stars and a thumbnail
 * built from a base texture and a mask texture. GetInitializer stores the resource cache and the
 * character, runs each Update step, then raises Initialized. The thumbnail arrives later, because
 * its two textures load asynchronously and are combined only once both are present. A null
 * character gives the plain frame, an empty attribute mark, no thumbnail and no lit stars. Lock
 * swaps in an empty frame from the common atlas and destroys the attribute mark.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// キャラクターアイコンのコントローラです
    /// 尚、ロックされた状態、未所持状態のカードも、アイコンとしては通常のものとは異なるが、
    /// もともと利用できない、無い状態であるため本コントローラ内で統一的に処理する。
    /// </summary>
    public class SimpleCharacterIconController : GameBehaviour
    {
        /// <summary>
        /// 背景スプライト
        /// </summary>
        [SerializeField]
        private UISprite backgroundSprite;

        /// <summary>
        /// フレームスプライト
        /// </summary>
        [SerializeField]
        private UISprite frameSprite;

        /// <summary>
        /// キャラクター画像テクスチャ
        /// </summary>
        [SerializeField]
        private UITexture characterTexture;

        /// <summary>
        /// 属性スプライト
        /// </summary>
        [SerializeField]
        private UISprite attributeSprite;

        /// <summary>
        /// レアリティスター
        /// </summary>
        [SerializeField]
        private GameObject rarityStarGrid;

        /// <summary>
        /// 共通アイコン用アトラス
        /// </summary>
        [SerializeField]
        private UIAtlas commonIconAtlas;

        /// <summary>
        /// レアリティ用スター
        /// </summary>
        [SerializeField]
        private GameObject rarityStarPrefab;

        /// <summary>
        /// 透過付きでマスク画像を使用できるシェーダ
        /// </summary>
        [SerializeField]
        private Shader transparentColoredWithMaskShader;

        IResourceCache resourceCache;

        CharacterModel character;

        /// <summary>
        /// 初期化が完了した
        /// </summary>
        public event Action Initialized = () => {};

        /// <summary>
        /// タップされた
        /// </summary>
        public event Action<SimpleCharacterIconController> Tapped = (a) => {};

        /// <summary>
        /// Read-only from outside, it returns the character given to GetInitializer.
        /// </summary>
        public CharacterModel Character
        {
            get
            {
                return this.character;
            }
            private set
            {
                if (this.character != value)
                {
                    this.character = value;
                }
            }
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="character">カード</param>
        public IEnumerator GetInitializer(IResourceCache resourceCache, CharacterModel character)
        {
            this.resourceCache = resourceCache;
            // The character must be set before the Update steps, because they all read it.
            this.character = character;
            UpdateBackgroundSprite();
            UpdateCharacterSprite();
            UpdateFrameSprite();
            UpdateAttributeSprite();
            UpdateRarityStar();
            // Raised before the thumbnail textures have finished loading.
            Initialized();

            yield break;
        }

        /// <summary>
        /// 外部から使用できなくするために表示を変更する
        /// </summary>
        public void Lock()
        {
            frameSprite.atlas = commonIconAtlas;
            frameSprite.spriteName = "frame_character_thumb_empty";
            // After this, attributeSprite compares equal to null in Unity, so
            // UpdateAttributeSprite skips it.
            Destroy(attributeSprite.gameObject);
        }

        /// <summary>
        /// プレハプのボタンにアタッチするメソッド
        /// </summary>
        public void OnTap()
        {
            Tapped(this);
        }

        /// <summary>
        /// 背景スプライトを更新する
        /// </summary>
        void UpdateBackgroundSprite()
        {
            // Passing null when there is no character selects the fallback name.
            if (Character == null)
            {
                backgroundSprite.spriteName = GetBackgroundSpriteName(null);
            }
            else
            {
                backgroundSprite.spriteName = GetBackgroundSpriteName(Character.AttributeID);
            }
        }

        /// <summary>
        /// キャラクターテクスチャを更新する
        /// </summary>
        void UpdateCharacterSprite()
        {
            // The previous material is destroyed first, since each completed pair of loads creates
            // a new Material.
            var material = characterTexture.material;
            if (material != null)
            {
                Destroy(material);
            }

            if (Character != null)
            {
                Texture2D baseTex = null;
                Texture2D maskTex = null;

                // Captured so that a late callback can tell whether the icon has since been given
                // another character.
                var characterID = Character.CharacterID;
                Action<Texture2D, int> textureLoaded = ((texture, type) => {
                    // Type 0 is the base thumbnail and type 1 is its mask; any other value throws.
                    switch (type)
                    {
                        case 0:
                            baseTex = texture;
                            break;
                        case 1:
                            maskTex = texture;
                            break;
                        default:
                            throw new Exception(string.Format("Invalid type parameter! type: {0}", type));
                    }
                    // The material is built only once both textures are in, whichever arrives
                    // first, and only if the icon still shows the character the loads were started
                    // for.
                    if (baseTex != null && maskTex != null && Character != null && Character.CharacterID == characterID)
                    {
                        var mat = new Material(transparentColoredWithMaskShader);
                        characterTexture.mainTexture = baseTex;
                        mat.SetTexture("_BaseTex", baseTex);
                        mat.SetTexture("_MaskTex", maskTex);
                        characterTexture.material = mat;
                    }
                });
                // The two requests may complete in either order, and each feeds the shared
                // callback with its own type.
                resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(Character.CharacterID), texture => {
                    textureLoaded(texture, 0);
                });
                resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(Character.CharacterID), texture => {
                    textureLoaded(texture, 1);
                });
            }
            else
            {
                characterTexture.mainTexture = null;
            }
        }

        /// <summary>
        /// フレームスプライトを更新する
        /// </summary>
        void UpdateFrameSprite()
        {
            if (Character == null)
            {
                frameSprite.spriteName = GetFrameSpriteName(null);
            }
            else
            {
                frameSprite.spriteName = GetFrameSpriteName(Character.AttributeID);
            }
        }


        /// <summary>
        /// 属性スプライトを更新する
        /// </summary>
        void UpdateAttributeSprite()
        {
            if (attributeSprite != null)
            {
                // With no character the attribute mark is cleared.
                attributeSprite.spriteName = Character == null ? "" : GetAttributeMarkSpriteName(Character.AttributeID);
            }
        }

        /// <summary>
        /// レアリティスターを更新する
        /// </summary>
        void UpdateRarityStar()
        {
            // Stars are created only the first time, when the grid is empty; later calls just
            // recolor them.
            if (rarityStarGrid.transform.childCount == 0)
            {
                var originalX = 0;
                // One above the thumbnail's depth, so the stars draw on top of it.
                var starAlwaysVisibleDepth = characterTexture.depth + 1;
                for (byte i = 0; i < Rarity.MaxRarity; i++)
                {
                    var star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
                    var starWidget = star.GetComponent<UIWidget>();
                    starWidget.depth = starAlwaysVisibleDepth;
                    star.transform.localPosition = new Vector3(originalX, 0, 0);
                    // With an interval of 14 and 7 stars, the x positions are 0, 14, 28, 42, 56,
                    // 70 and 84.
                    originalX += Rarity.RarityStarInterval;
                }
            }
            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                // A duration of 0 applies the color at once.
                TweenColor.Begin(rarityStarGrid.transform.GetChild(i).gameObject, 0, GetRarityStarColorOf(i));
            }
        }

        Color GetRarityStarColorOf(int index)
        {
            // Stars below the rarity are opaque white and the rest are fully transparent, so
            // rarity 3 lights stars 0, 1 and 2 and hides stars 3 to 6. With no character every
            // star is hidden.
            return character == null ? new Color32(255, 255, 255, 0) : (index < (long)character.Rarity ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0));
        }

        /// <summary>
        /// 背景スプライト名を取得する
        /// @attributeID 属性ID
        /// @return 背景スプライト名
        /// </summary>
        string GetBackgroundSpriteName(uint? attributeID)
        {
            // Both branches return the same name, so the attribute does not change the background.
            if (attributeID == null)
            {
                return "CharacterBackgroundS";
            }
            else
            {
                return "CharacterBackgroundS";
            }
        }

        /// <summary>
        /// フレームスプライト名を取得する
        /// @attributeID 属性ID
        /// @return フレームスプライト名
        /// </summary>
        string GetFrameSpriteName(uint? attributeID)
        {
            // No attribute, which means no character, gives the simple frame; any attribute gives
            // the same second frame.
            if (attributeID == null)
            {
                return "CharacterFrameSimpleS";
            }
            else
            {
                return "CharacterFrameS2";
            }
        }

        /// <summary>
        /// 属性マーク名を取得する
        /// @param attributeID 属性ID
        /// @return 属性マーク名
        /// </summary>
        string GetAttributeMarkSpriteName(uint attributeID)
        {
            // Attribute ID 3 gives AttributeMark3.
            return string.Format("AttributeMark{0}", attributeID);
        }
    }
}
