/*
 * Displays one character card: GetInitializer stores a view model and fills the background,
 * attribute mark, names, masked portrait, offset shadow, rarity stars and character type display
 * from it, and a null model blanks most of them. The portrait and shadow each get a new material
 * built from the mask shader, a base texture and a mask texture loaded from asset bundles. The
 * previous material and textures are unloaded before each reload and again in OnDestroy. Touch
 * input arrives through the On* methods and is raised again as events that carry this controller.
 */
using TeldaRel.AssetBundle;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class BaseCharacterController : GameBehaviour
    {
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel nicknameLabel;
        [SerializeField]
        private UISprite backgroundSprite;
        [SerializeField]
        private UITexture characterTexture;
        [SerializeField]
        private UITexture characterShadowTexture;
        /// <summary>
        /// Base texture for the shadow material; the shadow's shape comes only from the character's
        /// mask texture.
        /// </summary>
        [SerializeField]
        private Texture2D dummyShadowTexture;
        [SerializeField]
        private UISprite attirbuteMarkSprite;
        [SerializeField]
        private GameObject rarityStarGrid;
        [SerializeField]
        private UIAtlas deckUIAtlas;
        [SerializeField]
        private GameObject rarityStarPrefab;
        [SerializeField]
        private Shader transparentColoredWithMaskShader;
        [SerializeField]
        private UILongTapIcon uiLongTapIcon;
        [SerializeField]
        private CharacterTypeController characterTypeController;
        [SerializeField]
        private GameObject characterTypeButtonPlacer;
        /// <summary>
        /// Set by GetInitializer; null makes the Update methods clear their widgets.
        /// </summary>
        private IBaseCharacterViewModel baseCharacterViewModel;
        private bool isLongTapIconEnabled;

        /// <summary>
        /// Each event starts with an empty handler so the On* methods can raise it without a null
        /// check.
        /// </summary>
        public event Action<BaseCharacterController, bool> Press = (a, b) => { };
        public event Action<BaseCharacterController> Tapped = (a) => { };
        public event Action<BaseCharacterController> LongTapped = (a) => { };
        public event Action<BaseCharacterController> BeginSwipe = (a) => { };
        public event Action<BaseCharacterController, Vector2> Dragging = (a, b) => { };

        public bool IsLongTapIconEnabled
        {
            get
            {
                return this.isLongTapIconEnabled;
            }

            set
            {
                this.isLongTapIconEnabled = value;
                this.uiLongTapIcon.enabled = this.isLongTapIconEnabled;
            }
        }

        /// <summary>
        /// As an iterator, this body runs only when the caller first advances the enumerator, and
        /// all the work happens in that one step.
        /// </summary>
        public IEnumerator GetInitializer(IBaseCharacterViewModel baseCharacterViewModel, string backgroundSpriteName)
        {
            this.baseCharacterViewModel = baseCharacterViewModel;

            // Reapplies the stored flag so uiLongTapIcon.enabled matches it.
            this.IsLongTapIconEnabled = this.isLongTapIconEnabled;

            this.SetBackgroundSprite(backgroundSpriteName);
            this.UpdateAttributeSprite();
            this.UpdateNameLabel();
            this.UpdateCharacterSprite();
            this.UpdateCharacterShadowSprite();
            this.UpdateRarityStar();
            this.UpdateCharacterType();

            yield break;
        }

        public void OnTap()
        {
            this.Tapped(this);
        }

        public void OnLongTap()
        {
            this.LongTapped(this);
        }

        public void OnBeginSwipe()
        {
            this.BeginSwipe(this);
        }

        public void OnDragging(Vector2 delta)
        {
            this.Dragging(this, delta);
        }

        public void OnPress(bool isDown)
        {
            this.Press(this, isDown);
        }

        /// <summary>
        /// Releases the portrait and shadow materials and the textures they hold.
        /// </summary>
        public void OnDestroy()
        {
            this.UnloadTextures();
            this.UnloadShadowTextures();
        }

        private void SetBackgroundSprite(string spriteName)
        {
            this.backgroundSprite.spriteName = spriteName;
        }

        private void UpdateAttributeSprite()
        {
            // The attribute ID is formatted into a sprite name, e.g. ID 3 gives AttributeMark3.
            this.attirbuteMarkSprite.spriteName = this.baseCharacterViewModel != null ? this.GetAttributeMarkSpriteName(this.baseCharacterViewModel.CharacterAttributeID) : string.Empty;
        }

        private void UpdateNameLabel()
        {
            this.nameLabel.text = this.baseCharacterViewModel == null ? string.Empty : this.baseCharacterViewModel.CharacterName;
            this.nicknameLabel.text = this.baseCharacterViewModel == null ? string.Empty : this.baseCharacterViewModel.CharacterNickname;
        }

        private void UpdateCharacterSprite()
        {
            // Clears the previous portrait first, so repeated GetInitializer calls do not leave
            // old materials behind.
            this.UnloadTextures();
            if (this.baseCharacterViewModel != null)
            {
                var characterTextureMaterial = new Material(this.transparentColoredWithMaskShader);
                var characterTexturePath = Path.Character.BustUpStill(this.baseCharacterViewModel.CharacterID);
                // Both the portrait and its mask must load; a missing one throws with its path
                // rather than leaving the card blank.
                var texture = this.LoadTextureFromAssetBundle(characterTexturePath);
				if (texture == null)
				{
					throw new Exception("No texture loaded: " + characterTexturePath);
				}

                this.characterTexture.mainTexture = texture;

                // Crops the 512-square texture to a centred window: height 512 × 0.7 = 358.4 and
                // width 358.4 × 0.74015 ≈ 265.27, so it starts at (256 − 132.63, 256 − 179.2) =
                // (123.37, 76.8) and the uvRect is about (0.241, 0.15, 0.518, 0.7).
                const float scale = 0.7f;
                const float textureWitdhScale = 0.74015f;
                var definedTextureHeight = 512f * scale;
                var definedTextureWidth = 512f * scale * textureWitdhScale;
                var startXPosInDefinedTexture = 256f - definedTextureWidth / 2;
                var startYPosInDefinedTexture = 256f - definedTextureHeight / 2;
                this.characterTexture.uvRect = new Rect(startXPosInDefinedTexture / 512f, startYPosInDefinedTexture / 512f, definedTextureWidth / 512f, definedTextureHeight / 512f);
                // The shader combines this base texture with the mask set as _MaskTex below.
                characterTextureMaterial.SetTexture("_BaseTex", texture);

                var characterMaskTexturePath = Path.Character.BustUpStillMask(this.baseCharacterViewModel.CharacterID);
                var characterMaskTexture = this.LoadTextureFromAssetBundle(characterMaskTexturePath);
				if (characterMaskTexture == null)
				{
					throw new Exception("No texture loaded: " + characterMaskTexturePath);
				}
				characterTextureMaterial.SetTexture("_MaskTex", characterMaskTexture);

                this.characterTexture.material = characterTextureMaterial;
            }
            else
            {
                this.characterTexture.mainTexture = null;
            }
        }

        /// <summary>
        /// Unloads the widget's main texture and the material's main and _MaskTex textures, then
        /// destroys the material; it is virtual so subclasses can change how these are released.
        /// </summary>
        protected virtual void UnloadTextures()
        {
            var texture = this.characterTexture.mainTexture;
            if (texture != null)
            {
                Resources.UnloadAsset(texture);
            }

            var material = this.characterTexture.material;
            if (material != null)
            {
                var mainTexture = material.mainTexture;
                if (mainTexture != null)
                {
                    Resources.UnloadAsset(mainTexture);
                }

                var maskTexture = material.GetTexture("_MaskTex");
                if (maskTexture != null)
                {
                    Resources.UnloadAsset(maskTexture);
                }

                UnityEngine.Object.Destroy(material);
            }
        }

        /// <summary>
        /// The shadow's base texture is the serialized dummy, so only the mask is unloaded before
        /// the material is destroyed.
        /// </summary>
        protected virtual void UnloadShadowTextures()
        {
            var material = this.characterShadowTexture.material;
            if (material != null)
            {
                var maskTexture = material.GetTexture("_MaskTex");
                if (maskTexture != null)
                {
                    Resources.UnloadAsset(maskTexture);
                }

                UnityEngine.Object.Destroy(material);
            }
        }

        /// <summary>
        /// Tries a normal asset bundle load first and falls back to the preloaded set; if both miss
        /// it returns null, which the callers turn into an exception.
        /// </summary>
        protected virtual Texture LoadTextureFromAssetBundle(string path)
        {
            var t = AssetBundleLoader.Load<Texture>(path);
            if (t != null)
            {
                return t;
            }

            return AssetBundleLoader.LoadFromPreloaded<Texture>(path);
        }

        private void UpdateCharacterShadowSprite()
        {
            this.UnloadShadowTextures();
            if (this.baseCharacterViewModel != null)
            {
                var characterTextureMaterial = new Material(this.transparentColoredWithMaskShader);

                const float scale = 0.7f;
                const float textureWitdhScale = 0.74015f;
                var definedTextureHeight = 512f * scale;
                var definedTextureWidth = 512f * scale * textureWitdhScale;
                // This is the portrait crop shifted by 9.728 texels on both axes, so the window
                // starts near (133.10, 86.53) and the uv origin is about (0.26, 0.169), which
                // shows the silhouette slightly displaced.
                var shadowOffset = new Vector2(9.728f, 9.728f);
                var startXPosInDefinedTexture = 256f - definedTextureWidth / 2 + shadowOffset.x;
                var startYPosInDefinedTexture = 256f - definedTextureHeight / 2 + shadowOffset.y;
                this.characterShadowTexture.mainTexture = this.dummyShadowTexture;
                this.characterShadowTexture.uvRect = new Rect(startXPosInDefinedTexture / 512f, startYPosInDefinedTexture / 512f, definedTextureWidth / 512f, definedTextureHeight / 512f);
                characterTextureMaterial.SetTexture("_BaseTex", this.dummyShadowTexture);

                var characterMaskTexturePath = Path.Character.BustUpStillMask(this.baseCharacterViewModel.CharacterID);
                var characterMaskTexture = this.LoadTextureFromAssetBundle(characterMaskTexturePath);
			    if (characterMaskTexture == null)
                {
					throw new Exception("No texture loaded: " + characterMaskTexturePath);
				}
				characterTextureMaterial.SetTexture("_MaskTex", characterMaskTexture);

                this.characterShadowTexture.material = characterTextureMaterial;
            }
            else
            {
                this.characterShadowTexture.mainTexture = null;
            }
        }

        /// <summary>
        /// Stars are created only while the grid is empty, so later calls reuse them and only
        /// recolour them; each star sits one interval further right and one depth above the
        /// portrait.
        /// </summary>
        private void UpdateRarityStar()
        {
            if (this.rarityStarGrid.transform.childCount == 0)
            {
                var positionOffset = 0;
                var depth = this.characterTexture.depth + 1;

                for (byte i = 0; i < Rarity.MaxRarity; i++)
                {
                    var rarityStar = NGUITools.AddChild(this.rarityStarGrid, this.rarityStarPrefab);
                    var widget = rarityStar.GetComponent<UIWidget>();
                    widget.depth = depth;

                    rarityStar.transform.localPosition = new Vector3(positionOffset, 0, 0);

                    positionOffset += Rarity.RarityStarBigInterval;
                }
            }

            // Expects the grid to hold at least MaxRarity children, as the block above builds.
            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                var rarity = this.rarityStarGrid.transform.GetChild(i);
                // A zero-duration tween sets the colour at once, and its alpha shows or hides the
                // star.
                TweenColor.Begin(rarity.gameObject, 0, this.GetRarityStarColorOf(i));
            }
        }

        /// <summary>
        /// A star is opaque when its index is below the rarity, e.g. rarity 3 shows indices 0 to 2
        /// and hides the rest; with no model every star is transparent.
        /// </summary>
        private Color GetRarityStarColorOf(int index)
        {
            return this.baseCharacterViewModel == null
                        ? new Color32(255, 255, 255, 0)
                        : index < this.baseCharacterViewModel.CharacterRarity ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 0);
        }

        private string GetAttributeMarkSpriteName(uint attributeID)
        {
            return string.Format("AttributeMark{0}", attributeID);
        }

        /// <summary>
        /// Resets both display forms first, clearing the simple controller and destroying any
        /// button from an earlier call, then builds the form the view model asks for.
        /// </summary>
        private void UpdateCharacterType()
        {
            this.characterTypeController.ViewModel = null;
            foreach (Transform oldButton in this.characterTypeButtonPlacer.transform)
            {
                UnityEngine.Object.Destroy(oldButton.gameObject);
            }
            if (this.baseCharacterViewModel == null)
            {
                return;
            }

            // Button mode builds an unfocused, tappable button from a prefab chosen by category
            // and view type, and its taps go to OnCharacterTypeTapped.
            if (this.baseCharacterViewModel.BaseCharacterCharacterTypeViewType == BaseCharacterCharacterTypeViewType.Button)
            {
                var characterTypeViewModel = new CharacterTypeViewModel(this.baseCharacterViewModel.CharacterTypeModel);
                characterTypeViewModel.Tapped += this.OnCharacterTypeTapped;
                characterTypeViewModel.IsFocused = false;

                var path = Path.Character.CharacterType.CharacterTypeButtonPath(characterTypeViewModel.Category.ToString(), characterTypeViewModel.ViewType.ToString());
                var prefab = Resources.Load<GameObject>(path);
                if (prefab == null)
                {
                    throw new Exception(string.Format("Could not load prefab: {0}", path));
                }

                var button = NGUITools.AddChild(this.characterTypeButtonPlacer, prefab);
                var buttonController = button.GetComponentInChildren<CharacterTypeButtonController>();
                buttonController.ViewModel = characterTypeViewModel;
            }
            else if (this.baseCharacterViewModel.BaseCharacterCharacterTypeViewType == BaseCharacterCharacterTypeViewType.Simple && this.baseCharacterViewModel != null && this.baseCharacterViewModel.CharacterTypeModel != null)
            {
                // Simple mode hands a new view model to the embedded controller instead of
                // creating a button.
                this.characterTypeController.ViewModel = new CharacterTypeViewModel(this.baseCharacterViewModel.CharacterTypeModel);
            }
        }

        /// <summary>
        /// Passes a type button tap on to the card's view model, and ignores it when no model is
        /// set.
        /// </summary>
        private void OnCharacterTypeTapped(ICharacterTypeViewModel characterTypeViewModel)
        {
            if (this.baseCharacterViewModel != null)
            {
                this.baseCharacterViewModel.OnCharacterTypeTapped(characterTypeViewModel);
            }
        }
    }
}
