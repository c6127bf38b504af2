/*
 * Drives one character slot in a battle-log row. Initialize stores the resource cache and the
 * shader. Setup either shows the character's image, attribute and rarity, or hides them in favour
 * of a secret or empty-slot marker. A long tap opens a character detail panel for the stored
 * character. Setup needs Initialize first, because loading the thumbnail reads the stored cache
 * and shader.
 */
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpListBattleLogCharacterIconController : GameBehaviour
    {
        [SerializeField]
        private UITexture characterImageTexture;
        [SerializeField]
        private bool isMainCharacter;
        [SerializeField]
        private UISprite frameSprite;
        [SerializeField]
        private PvpCharacterAttributeController characterAttributeController;
        [SerializeField]
        private PvpCharacterRarityController characterRarityController;
        [SerializeField]
        private UISprite secretSlotIconSprite;
        [SerializeField]
        private UIWidget emptySlotWidget;
        [SerializeField]
        private GameObject characterDetailPrefab;

        /// <summary>
        /// Set only by Initialize and read by LoadThumbnail.
        /// </summary>
        private IResourceCache resourceCache;
        private Shader characterImageShader;
        /// <summary>
        /// The last character passed to Setup, stored whether or not it is disclosed; OnLongTap
        /// returns early while it is null.
        /// </summary>
        private UserCharacterModel currentCharacter;

        public bool IsMainCharacter
        {
            get
            {
                return isMainCharacter;
            }
        }

        public void Initialize(IResourceCache resourceCache, Shader characterImageShader)
        {
            this.resourceCache = resourceCache;
            this.characterImageShader = characterImageShader;
            characterRarityController.Initialize();
        }

        public void Setup(UserCharacterModel character, bool isDisclosed)
        {
            this.currentCharacter = character;
            UILongTapIcon longTapIcon = GetComponent<UILongTapIcon>();
            // A missing or undisclosed character hides the image and badges and disables long tap.
            // The secret marker shows only when the character is undisclosed, and the empty-slot
            // marker only when it is disclosed. So (null, true) shows the empty slot and (any
            // character, false) shows the secret marker. Both markers are optional and are skipped
            // when unassigned.
            if (character == null || isDisclosed == false)
            {
                characterImageTexture.alpha = 0;
                this.characterAttributeController.Visible = false;
                this.characterRarityController.Visible = false;
                if (secretSlotIconSprite != null)
                {
                    secretSlotIconSprite.alpha = isDisclosed ? 0f : 1f;
                }
                if( emptySlotWidget != null )
                {
                    emptySlotWidget.alpha = isDisclosed ? 1f : 0f;
                }
                if (longTapIcon != null)
                {
                    longTapIcon.enabled = false;
                }
            }
            else
            {
                // A disclosed character hides both markers and re-enables long tap, so a reused
                // slot drops any marker that an earlier Setup showed.
                characterImageTexture.alpha = 1.0f;
                this.characterAttributeController.Visible = true;
                this.characterAttributeController.Setup(character.AttributeID);
                this.characterRarityController.Visible = true;
                this.characterRarityController.Setup(character.Rarity);
                this.LoadThumbnail(resourceCache, character.CharacterID);
                if (secretSlotIconSprite != null)
                {
                    secretSlotIconSprite.alpha = 0f;
                }
                if (emptySlotWidget != null)
                {
                    emptySlotWidget.alpha = 0f;
                }
                if (longTapIcon != null)
                {
                    longTapIcon.enabled = true;
                }
            }
        }

        /// <summary>
        /// Clears the widget's material and texture, then builds a new Material from the stored
        /// shader on each call, with the thumbnail as _MainTex and its mask as _MaskTex. A missing
        /// texture only logs a warning and is assigned as null, so the slot still receives a
        /// material.
        /// </summary>
        private void LoadThumbnail(IResourceCache resourceCache, uint characterID)
        {
            characterImageTexture.material = null;
            characterImageTexture.mainTexture = null;
            Material material = new Material(characterImageShader);
            string path = Landetix.Library.Resource.Path.Character.Thumbnail(characterID);
            Texture2D thumbnailTexture = resourceCache.GetResource<Texture2D>(path);
            if (thumbnailTexture == null)
            {
                Debug.LogWarning("No texture loaded: " + path);
            }
            characterImageTexture.mainTexture = thumbnailTexture;
            material.SetTexture("_MainTex", thumbnailTexture);
            string maskpath = Landetix.Library.Resource.Path.Character.ThumbnailMask(characterID);
            Texture2D maskTexture = resourceCache.GetResource<Texture2D>(maskpath);
            if (maskTexture == null)
            {
                Debug.LogWarning("No texture loaded: " + maskpath);
            }
            material.SetTexture("_MaskTex", maskTexture);
            characterImageTexture.material = material;
        }

        /// <summary>
        /// Plays the confirm sound and adds the detail prefab under the nearest PvpUIRootController
        /// ancestor, which must exist. The panel depth of 2000 draws it above panels with a lower
        /// depth, and the detail receives the stored character together with 0u.
        /// </summary>
        public void OnLongTap()
        {
            if( this.currentCharacter == null )
            {
                return;
            }

            TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

            PvpUIRootController rootController = GetComponentInParent<PvpUIRootController>();
            GameObject instance = NGUITools.AddChild(rootController.gameObject, this.characterDetailPrefab);
            instance.GetComponent<UIPanel>().depth = 2000;
            CharacterDetailController controller = instance.GetComponent<CharacterDetailController>();
            controller.Initialize(this.currentCharacter, 0u);
            controller.Closing += () =>
            {
            };
        }
    }
}
