/*
 * Drives one character slot of a deck screen built from NGUI widgets: a shader-masked portrait,
 * background, frame, stat label, rarity stars, attribute mark, cost-over overlay, clan name and a
 * blinking special-feature highlight. Assigning ViewModel subscribes to its change events and runs
 * UpdateView, which refreshes every visual in a fixed order; later cost-over events refresh only
 * the overlay and main colours. The shared TimeLine supplies a base time so the blink animations
 * of all slots using it run in the same phase. Touch and drag callbacks are forwarded unchanged as
 * C# events. GetInitializer must run first so the resource cache and additive atlas exist before
 * the first refresh.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.DeckCharacter;
using Landetix.Model.Animation;
using Landetix.Model.Character.CharacterType;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;

namespace Landetix.GameComponent.Deck.Controller
{
    /// <summary>
    /// Each UI property setter applies its visual change at once, mostly through short NGUI tweens,
    /// so callers never need to call UpdateView after toggling gray-out, enlargement or emphasis.
    /// </summary>
    public class SpecialFeatureUserDeckCharacterController : GameBehaviour
    {
        [SerializeField]
        private UISprite specialFeatureSprite;
        [SerializeField]
        private UISprite cornerLeftSprite;
        [SerializeField]
        private UISprite cornerRightSprite;
        [SerializeField]
        private Animation specialFeatureAnimation;
        [SerializeField]
        private UISprite backgroundSprite;
        [SerializeField]
        protected UISprite characterFrameSprite;
        [SerializeField]
        protected UILabel detailLabel;
        [SerializeField]
        private UISprite attributeMarkSprite;
        [SerializeField]
        private UITexture characterTexture;
        [SerializeField]
        private UISprite notSelectedSprite;
        [SerializeField]
        private UISprite costOverSprite;
        [SerializeField]
        protected GameObject rarityStarGrid;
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
        private UILabel clanNameLabel;
        [SerializeField]
        private UISprite clanNameSprite;
        [SerializeField]
        private Animation clanNameAnimation;

        [SerializeField]
        private string defaultSpriteName = "CharacterFrame";
        [SerializeField]
        private string specialFeatureSpriteName = "CharacterFrameSpecialFeature";
        [SerializeField]
        private Color32 defaultFontColor = Color.white;
        [SerializeField]
        private Color32 specialFeatureFontColor = new Color32(0xEC, 0xB5, 0x8E, 255);
        [SerializeField]
        private string specialFeatureAnimationName = "SpecialFeatureBlink";
        [SerializeField]
        private string clanNameAnimationName = "ClanNameBlink";

        /// <summary>
        /// Supplies the portrait and mask textures by path; UpdateCharacterSprite reads from it on
        /// every refresh that has a character.
        /// </summary>
        private IResourceCache resourceCache;
        private SpecialFeatureUserDeckCharacterViewModel viewModel;
        /// <summary>
        /// Optional provider of label switching timing; when null, SyncDetailLabelTiming returns
        /// without starting a coroutine.
        /// </summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;
        private TimeLine timeLine;
        /// <summary>
        /// Atlas swapped onto the attribute mark while it is emphasized; deckUIAtlas is restored
        /// when emphasis ends.
        /// </summary>
        private UIAtlas additiveDeckUIAtlas;

        /// <summary>
        /// True only when a view model is assigned, it holds a character, and that character's
        /// model reports a special feature in any context; frame, font colour and the highlight
        /// blink all key off this.
        /// </summary>
        private bool IsSpecialFeatured
        {
            get { return ViewModel != null && ViewModel.HasCharacter && ViewModel.SpecialFeatureUserCharacterModel.HasAnySpecialFeatureAcrossContexts; }
        }

        public TimeLine TimeLine
        {
            get 
            {
                return timeLine;
            }
            // Handlers are detached from the previous timeline before the new one is stored, so
            // reassigning the same timeline does not attach them twice.
            set
            {
                if (timeLine != null)
                {
                    timeLine.Suspended -= SuspendedAnimation;
                    timeLine.Resumed -= ResumedAnimation;
                }

                timeLine = value;

                if (timeLine != null)
                {
                    timeLine.Suspended += SuspendedAnimation;
                    timeLine.Resumed += ResumedAnimation;
                }
            }
        }

        public SpecialFeatureUserDeckCharacterViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            // Unsubscribes the old model, subscribes the new one and then redraws everything;
            // assigning null still runs UpdateView, which clears the portrait, label and stars.
            set
            {
                if (viewModel != null)
                {
                    viewModel.CostOverChanged -= OnCostOverChanged;
                    viewModel.ShowCostOverChanged -= OnShowCostOverChanged;
                    viewModel.SlotIDChanged -= OnSlotIDChanged;
                }

                viewModel = value;

                if (viewModel != null)
                {
                    viewModel.CostOverChanged += OnCostOverChanged;
                    viewModel.ShowCostOverChanged += OnShowCostOverChanged;
                    viewModel.SlotIDChanged += OnSlotIDChanged;
                }

                UpdateView();
            }
        }

        private bool isLongTapIconEnabled;
        public bool IsLongTapIconEnabled
        {
            get
            {
                return isLongTapIconEnabled;
            }
            // Stores the flag and reapplies it; the icon is only actually enabled if a character
            // is also present.
            set
            {
                isLongTapIconEnabled = value;
                UpdateLongTapIcon();
            }
        }

        public bool IsBackgroundEnabled
        {
            get
            {
                return backgroundSprite.enabled;
            }
            set
            {
                backgroundSprite.enabled = value;
            }
        }

        /// <summary>
        /// A missing detail label reads as not outlined and ignores writes.
        /// </summary>
        public bool IsTextOutlined
        {
            get { return detailLabel != null && detailLabel.effectStyle == UILabel.Effect.Outline; }
            set
            {
                if (detailLabel != null)
                {
                    detailLabel.effectStyle = value ? UILabel.Effect.Outline : UILabel.Effect.None;
                }
            }
        }

        private bool isGrayOut;
        public bool IsGrayOut
        {
            get
            {
                return isGrayOut;
            }
            set
            {
                // Uses the gray-out target list built by the last UpdateView, so the targets
                // reflect the view model as it was at that refresh.
                if (value)
                {
                    foreach (var target in grayOutTargets)
                    {
                        if (target.Target == null) continue;
                        Color toColor;
                        // Blend darkens the target's current default colour, keeping its hue;
                        // Override replaces it with a fixed gray regardless of the original
                        // colour.
                        if (target.Mode == GrayOutTarget.GrayOutMode.Blend)
                        {
                            toColor = target.DefaultColorFunc();
                            // Scales each RGB channel and leaves alpha untouched; for example the
                            // special-feature font colour with red 0xEC (about 0.925) gets red of
                            // about 0.417.
                            toColor.r *= 0.45098039f;
                            toColor.g *= 0.45098039f;
                            toColor.b *= 0.45098039f;
                        }
                        else if (target.Mode == GrayOutTarget.GrayOutMode.Override)
                        {
                            // Same gray GetMainColor uses for the cost-over state.
                            toColor = new Color32(0x8c, 0x8c, 0x8c, 0xff);
                        }
                        else
                        {
                            throw new Exception("Invalid mode!");
                        }

                        // Tweens over 0.05 seconds rather than snapping, so rapid toggles blend
                        // from whatever colour the target currently has.
                        TweenColor.Begin(target.Target.gameObject, 0.05f, toColor);
                    }
                }
                else
                {
                    // Restores by calling each target's colour function now, so a cost-over state
                    // that changed while grayed out is reflected in the restored colour.
                    foreach (var target in grayOutTargets)
                    {
                        if (target.Target == null) continue;
                        TweenColor.Begin(target.Target.gameObject, 0.05f, target.DefaultColorFunc());
                    }
                }

                isGrayOut = value;
            }
        }

        private bool isEnlarged;
        /// <summary>
        /// Scales the whole slot to 110 percent in x and y over 0.05 seconds, keeping z at 1; false
        /// tweens back to unit scale.
        /// </summary>
        public bool IsEnlarged
        {
            get { return isEnlarged; }
            set
            {
                if (value)
                {
                    TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
                }
                else
                {
                    TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1f, 1f, 1f));
                }
                isEnlarged = value;
            }
        }

        private bool isClanNameShown = false;

        public bool IsClanNameShown
        {
            get { return isClanNameShown; }
            set { isClanNameShown = value; UpdateClanName(); }
        }

        private bool isAttributeMarkEmphasized = false;
        public bool IsAttributeMarkEmphasized
        {
            get { return isAttributeMarkEmphasized; }
            set
            {
                // Returning early on an unchanged value keeps the emphasize animation from
                // restarting from time zero on repeated writes.
                if (isAttributeMarkEmphasized == value)
                {
                    return;
                }
                isAttributeMarkEmphasized = value;
                UpdateAttributeMarkSprite();
            }
        }

        public Vector3 WorldCharacterCenter
        {
            get { return characterTexture.worldCenter; }
        }

        /// <summary>
        /// Chooses which stat UpdateDetailLabel prints; defaults to life.
        /// </summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.Life;
        public UserCharacterModel.Properties DetailLabelTarget
        {
            get { return detailLabelTarget; }
            set
            {
                detailLabelTarget = value;
                UpdateDetailLabel();
            }
        }

        /// <summary>
        /// Every event starts with an empty handler, so the forwarding methods below can invoke
        /// them without null checks.
        /// </summary>
        public event Action<SpecialFeatureUserDeckCharacterController, bool> Press = (a, b) => { };
        public event Action<SpecialFeatureUserDeckCharacterController> Tapped = a => { };
        public event Action<SpecialFeatureUserDeckCharacterController> LongTapped = a => { };
        public event Action<SpecialFeatureUserDeckCharacterController> BeginSwipe = a => { };
        public event Action<SpecialFeatureUserDeckCharacterController> DragStarted = a => { };
        public event Action<SpecialFeatureUserDeckCharacterController, Vector2> Dragging = (a, b) => { };
        public event Action<SpecialFeatureUserDeckCharacterController, GameObject> Dropped = (a, b) => { };

        /// <summary>
        /// Coroutine-shaped but finishes immediately; callers can yield on it alongside other
        /// initializers.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, UIAtlas additiveDeckUIAtlas,
            SpecialFeatureUserDeckCharacterViewModel viewModel = null, TimeLine timeLine = null,
            Func<SwitchingTimingInfo> detailLabelTimer = null)
        {
            this.resourceCache = resourceCache;
            this.additiveDeckUIAtlas = additiveDeckUIAtlas;
            
            // The timeline and cache are set before ViewModel because the ViewModel setter runs
            // UpdateView, which loads textures from the cache and reads the timeline's base time
            // for blink phases.
            TimeLine = timeLine;
            ViewModel = viewModel;
            this.detailLabelTimer = detailLabelTimer;

            // Set last so the long-tap icon is evaluated against the view model just assigned.
            IsLongTapIconEnabled = true;

            yield break;
        }

        /// <summary>
        /// Detaches from the timeline and view model so those objects no longer call back into a
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (TimeLine != null)
            {
                timeLine.Suspended -= SuspendedAnimation;
                timeLine.Resumed -= ResumedAnimation;
            }

            if (ViewModel != null)
            {
                ViewModel.CostOverChanged -= OnCostOverChanged;
                ViewModel.ShowCostOverChanged -= OnShowCostOverChanged;
                ViewModel.SlotIDChanged -= OnSlotIDChanged;
            }
        }

        /// <summary>
        /// Briefly pulses the slot up to 105 percent scale over 0.1 seconds.
        /// </summary>
        public void Bounce()
        {
            TweenScale tween = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
            // The curve rises to 1 at the midpoint and returns to 0, so the tween peaks at the
            // target scale halfway through and ends back at the starting scale.
            tween.animationCurve = new AnimationCurve(
                new Keyframe(0, 0),
                new Keyframe(0.5f, 1),
                new Keyframe(1, 0)
            );
        }

        /// <summary>
        /// Flashes every gray-out target toward a semi-transparent gray twice over 0.4 seconds and
        /// runs the callback once when the first tween finishes.
        /// </summary>
        public void Blink(Action callback = null)
        {
            var colored = false;
            var called = false;

            // The called flag guards against the handler firing more than once.
            EventDelegate.Callback tweenFinished = () =>
            {
                if (callback != null && !called)
                {
                    callback();
                    called = true;
                }
            };

            // If the list is empty or every target is null, no tween receives the handler and the
            // callback is never invoked.
            foreach (var target in grayOutTargets)
            {
                if (target.Target == null) continue;

                // Curve peaks at 0.25 and 0.75 and returns to 0 at the end, giving two flashes
                // that finish on the original colour.
                TweenColor tween = TweenColor.Begin(target.Target.gameObject, 0.4f, new Color32(0x8c, 0x8c, 0x8c, 200));
                tween.animationCurve = new AnimationCurve(
                    new Keyframe(0, 0),
                    new Keyframe(.25f, 1),
                    new Keyframe(.5f, 0),
                    new Keyframe(.75f, 1),
                    new Keyframe(1, 0)
                );
                // Only the first live target's tween gets the finish handler; all tweens share the
                // same duration, so it fires as the others end.
                if (!colored)
                {
                    tween.SetOnFinished(tweenFinished);
                    colored = true;
                }
            }
        }

        /// <summary>
        /// Defers reading the timer to the end of the frame via GetDetailLabelSynchronizer.
        /// </summary>
        public void SyncDetailLabelTiming()
        {
            if (detailLabelTimer == null) return;
            StartCoroutine(GetDetailLabelSynchronizer());
        }

        public void OnPress(bool isPress)
        {
            Press(this, isPress);
        }

        public void OnTap()
        {
            Tapped(this);
        }

        public void OnLongTap()
        {
            LongTapped(this);
        }

        public void OnBeginSwipe()
        {
            BeginSwipe(this);
        }

        public void OnDragStarted()
        {
            DragStarted(this);
        }

        public void OnDragging(Vector2 delta)
        {
            Dragging(this, delta);
        }

        public void OnDropped(GameObject target)
        {
            Dropped(this, target);
        }

        #region private members
        /// <summary>
        /// Full redraw, called by the ViewModel setter; it can also be called directly after the
        /// model's data changes without an event.
        /// </summary>
        public void UpdateView()
        {
            UpdateBackgroundSprite();
            UpdateFrameSprite();
            UpdateDetailLabel();
            UpdateCharacterSprite();
            UpdateRarityStar();
            UpdateAttributeMarkSprite();
            // Must follow UpdateRarityStar, because building the targets fetches star objects from
            // rarityStarGrid, which UpdateRarityStar populates on first use.
            UpdateGrayOutTarget();
            UpdateCostOverSprite();
            UpdateLongTapIcon();
            UpdateCharacterType();
            UpdateClanName();
            // Runs after the rest so the special-feature highlight and corner alphas are set from
            // the final state.
            UpdatedView();
        }

        private void SuspendedAnimation()
        {

        }

        private void ResumedAnimation()
        {

        }

        private void OnCostOverChanged(bool isCostOver)
        {
            UpdateCostOverSprite();
        }

        private void OnShowCostOverChanged(bool show)
        {
            UpdateCostOverSprite();
        }

        private void OnSlotIDChanged(byte? slotID)
        {

        }

        /// <summary>
        /// Shows the overlay only when the model is both over cost and asked to show it; either
        /// flag false hides it.
        /// </summary>
        private void UpdateCostOverSprite()
        {
            if (costOverSprite != null && viewModel != null)
            {
                if (viewModel.IsCostOver && viewModel.ShowCostOver)
                {
                    NGUITools.SetActive(costOverSprite.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(costOverSprite.gameObject, false);
                }
            }

            // Runs even when the overlay sprite or view model is missing, so portrait and
            // background always take the current main colour.
            UpdateMainColor();
        }

        /// <summary>
        /// Colours the label before the empty check, so an empty slot still gets the default font
        /// colour.
        /// </summary>
        protected virtual void UpdateDetailLabel()
        {
            if (detailLabel != null)
            {
                if (IsSpecialFeatured)
                {
                    detailLabel.color = specialFeatureFontColor;
                }
                else
                {
                    detailLabel.color = defaultFontColor;
                }
            }
            // Empty slots show an empty string rather than stale text from a previous character.
            if (ViewModel == null || !ViewModel.HasCharacter)
            {
                SetDetailLabel(string.Empty);
                return;
            }

            // Each branch formats a single stat; for example CharacterLevel 12 with the level
            // target gives "Lv.12".
            switch (detailLabelTarget)
            {
                case UserCharacterModel.Properties.Life:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterLife));
                    break;
                case UserCharacterModel.Properties.Defence:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterDefense));
                    break;
                case UserCharacterModel.Properties.Cost:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterCost));
                    break;
                case UserCharacterModel.Properties.CharacterLevel:
                    SetDetailLabel(string.Format("Lv.{0}", ViewModel.CharacterLevel));
                    break;
                case UserCharacterModel.Properties.Attack:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterAttack));
                    break;
                case UserCharacterModel.Properties.Wisdom:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterWisdom));
                    break;
                case UserCharacterModel.Properties.BelongingTo:
                    SetDetailLabel(string.Format("{0}", ViewModel.CharacterClanName));
                    break;
                case UserCharacterModel.Properties.Luck:
                    // Luck is prefixed with a fixed label, unlike the other numeric stats.
                    SetDetailLabel(string.Format("運 {0}", ViewModel.CharacterLuck));
                    break;
                // Any other property falls back to the level format.
                default:
                    SetDetailLabel(string.Format("Lv.{0}", ViewModel.CharacterLevel));
                    break;
            }
        }

        /// <summary>
        /// Waits until the end of the current frame before reading the timer, then passes its
        /// result on.
        /// </summary>
        IEnumerator GetDetailLabelSynchronizer()
        {
            yield return new WaitForEndOfFrame();
            SetDetailLabelTiming(detailLabelTimer());
        }

        private void UpdateBackgroundSprite()
        {
            backgroundSprite.spriteName = GetBackgroundSpriteName();
        }

        /// <summary>
        /// Picks between the two configurable frame sprite names; subclasses can call it after
        /// changing special-feature state.
        /// </summary>
        protected void UpdateFrameSprite()
        {
            if (IsSpecialFeatured)
            {
                characterFrameSprite.spriteName = specialFeatureSpriteName;
            }
            else
            {
                characterFrameSprite.spriteName = defaultSpriteName;
            }
        }

        /// <summary>
        /// Destroys the texture's current material and, when a character is present, builds a new
        /// one from the masking shader with the colour map as _BaseTex and the mask as _MaskTex.
        /// </summary>
        private void UpdateCharacterSprite()
        {
            var defaultMaterial = characterTexture.material;
            if (defaultMaterial != null)
            {
                // Each refresh creates a fresh material, so the previous one is destroyed first
                // rather than left behind.
                Destroy(defaultMaterial);
            }
            // When the model has a character, both textures must already be in the resource cache;
            // a missing one throws with the path that failed.
            if (ViewModel != null && ViewModel.HasCharacter)
            {
                var material = new Material(transparentColoredWithMaskShader);
                var colorMapPath = Path.Character.DeckMain(ViewModel.CharacterID);
                var colorMap = resourceCache.GetResource<Texture2D>(colorMapPath);

                if (colorMap == null)
                {
                    throw new Exception("No texture loaded: " + colorMapPath);
                }

                characterTexture.mainTexture = colorMap;
                // Crops the portrait to a sub-rectangle of the colour map, given as x, y, width
                // and height in UV units.
                characterTexture.uvRect = new Rect(
                    0.22656250f, 0.08984375f, 0.54687500f, 0.82031250f
                );
                material.SetTexture("_BaseTex", colorMap);

                var maskPath = Path.Character.DeckMainMask(ViewModel.CharacterID);
                var mask = resourceCache.GetResource<Texture2D>(maskPath);

                if (mask == null)
                {
                    throw new Exception("No texture loaded: " + maskPath);
                }

                material.SetTexture("_MaskTex", mask);
                characterTexture.material = material;
                // Hides the placeholder once a portrait is shown.
                notSelectedSprite.alpha = 0;
            }
            else
            {
                // An empty slot clears the portrait and shows the placeholder at full alpha.
                characterTexture.mainTexture = null;
                notSelectedSprite.alpha = 1;
            }

        }

        /// <summary>
        /// Builds the star row once, then colours each star from the current rarity.
        /// </summary>
        private void UpdateRarityStar()
        {
            // The grid must hold either no children or at least MaxRarity, since the loop below
            // fetches MaxRarity children by index.
            if (rarityStarGrid.transform.childCount == 0)
            {
                var currentPosX = 0;
                var depth = characterTexture.depth + 1;
                for (byte i = 0; i < Rarity.MaxRarity; i++)
                {
                    var grandchild = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
                    var grandchildWidget = grandchild.GetComponent<UIWidget>();
                    grandchildWidget.depth = depth;
                    grandchild.transform.localPosition = new Vector3(currentPosX, 0, 0);
                    currentPosX += Rarity.RarityStarInterval;
                }
            }

            // Zero-duration tweens apply each colour immediately.
            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                var star = rarityStarGrid.transform.GetChild(i);
                TweenColor.Begin(star.gameObject, 0, GetRarityStarColorOf(i));
            }
        }

        /// <summary>
        /// Stars below the rarity are opaque white, the rest transparent; rarity 3 lights indices
        /// 0, 1 and 2, and with no view model all stars are transparent.
        /// </summary>
        private Color GetRarityStarColorOf(int index)
        {
            return ViewModel == null ? new Color32(0xFF, 0xFF, 0xFF, 0x00) :
                index < ViewModel.CharacterRarity ? new Color32(0xFF, 0xFF, 0xFF, 0xFF) : new Color32(0xFF, 0xFF, 0xFF, 0x00);
        }

        /// <summary>
        /// Applies the same main colour to portrait and background with zero-duration tweens.
        /// </summary>
        private void UpdateMainColor()
        {
            SetCharacterTextureColor(GetMainColor());
            SetBackgroundTextureColor(GetMainColor());
        }

        /// <summary>
        /// Gray 0x8c when the cost-over state is both set and shown, otherwise opaque white.
        /// </summary>
        protected Color GetMainColor()
        {
            if (ViewModel != null && ViewModel.IsCostOver && ViewModel.ShowCostOver)
            {
                return new Color32(0x8c, 0x8c, 0x8c, 0xff);
            }

            return GetDefaultColor();
        }

        Color GetDefaultColor()
        {
            return new Color32(0xff, 0xff, 0xff, 0xff);
        }

        /// <summary>
        /// Same choice UpdateDetailLabel makes; gray-out uses it to restore and blend the label
        /// colour.
        /// </summary>
        protected virtual Color GetFontColor()
        {
            if (IsSpecialFeatured)
            {
                return specialFeatureFontColor;
            }
            return defaultFontColor;
        }

        private void SetCharacterTextureColor(Color color)
        {
            TweenColor.Begin(characterTexture.gameObject, 0, color);
        }

        private void SetBackgroundTextureColor(Color color)
        {
            TweenColor.Begin(backgroundSprite.gameObject, 0, color);
        }

        private void SetDetailLabel(string detail)
        {
            if (detailLabel == null) return;
            detailLabel.text = detail;
        }

        private void SetDetailLabelTiming(SwitchingTimingInfo timingInfo)
        {

        }

        /// <summary>
        /// Empty slots, including a null model, use the not-selected background.
        /// </summary>
        private string GetBackgroundSpriteName()
        {
            if (ViewModel == null || !ViewModel.HasCharacter)
            {
                return "CharacterBackgroundMNotSelected";
            }
            return "CharacterBackgroundM";
        }

        /// <summary>
        /// Hidden with no view model; otherwise shows the sprite named after the character's
        /// attribute ID and applies or clears emphasis.
        /// </summary>
        private void UpdateAttributeMarkSprite()
        {
            if (ViewModel == null)
            {
                attributeMarkSprite.gameObject.SetActive(false);
                return;
            }

            attributeMarkSprite.gameObject.SetActive(true);
            attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(ViewModel.CharacterAttributeID);

            // Emphasis switches to the additive atlas and replays the emphasize animation from
            // time zero, when the sprite has an Animation component.
            if (IsAttributeMarkEmphasized)
            {
                attributeMarkSprite.atlas = additiveDeckUIAtlas;
                attributeMarkSprite.enabled = false;
                attributeMarkSprite.enabled = true;

                // Both branches check for the Animation component first, so the mark works with or
                // without it.
                if (attributeMarkSprite.gameObject.GetComponent<Animation>() != null)
                {
                    attributeMarkSprite.gameObject.GetComponent<Animation>()["AttributeMarkEmphasizeWithSize"].time = 0;
                    attributeMarkSprite.gameObject.GetComponent<Animation>().Play("AttributeMarkEmphasizeWithSize");
                }
                
            }
            else
            {
                attributeMarkSprite.atlas = deckUIAtlas;
                attributeMarkSprite.enabled = false;
                attributeMarkSprite.enabled = true;
                // Stopping the animation leaves its last values in place, so scale and the
                // animated colour are reset to their neutral values explicitly.
                attributeMarkSprite.transform.localScale = Vector3.one;

                if (attributeMarkSprite.gameObject.GetComponent<Animation>() != null)
                {
                    attributeMarkSprite.gameObject.GetComponent<Animation>().Stop();
                    attributeMarkSprite.gameObject.GetComponent<AnimatedColor>().color = Color.white;
                }
            }
        }

        private string GetAttributeMarkSpriteName(uint attributeID)
        {
            return string.Format("AttributeMark{0}", attributeID);
        }

        /// <summary>
        /// Describes one widget that gray-out and Blink recolour and how its normal colour is
        /// recovered.
        /// </summary>
        protected class GrayOutTarget
        {
            public enum GrayOutMode { Override, Blend }

            /// <summary>
            /// A delegate rather than a stored colour, so the normal colour is computed when it is
            /// needed and reflects state changed since the list was built.
            /// </summary>
            public Func<Color> DefaultColorFunc { get; set; }
            public GameObject Target { get; set; }
            public GrayOutMode Mode { get; set; }
        }

        /// <summary>
        /// Rebuilt on every UpdateView; IsGrayOut and Blink iterate it.
        /// </summary>
        protected IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

        /// <summary>
        /// Collects portrait, background, the label if present, each lit rarity star and the
        /// special-feature sprite; unlit stars are skipped, so gray-out never tints them.
        /// </summary>
        protected void UpdateGrayOutTarget()
        {
            grayOutTargets.Clear();
            byte i;

            grayOutTargets.Add(new GrayOutTarget
            {
                DefaultColorFunc = GetMainColor,
                Target = characterTexture.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
            grayOutTargets.Add(new GrayOutTarget
            {
                DefaultColorFunc = GetMainColor,
                Target = backgroundSprite.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
            if (detailLabel != null)
            {
                grayOutTargets.Add(new GrayOutTarget
                {
                    DefaultColorFunc = GetFontColor,
                    Target = detailLabel.gameObject,
                    Mode = GrayOutTarget.GrayOutMode.Blend
                });
            }
            // Stars are fetched by index, so this relies on UpdateRarityStar having filled the
            // grid.
            for (i = 0; i < Rarity.MaxRarity; i++)
            {
                if (ViewModel != null && i < ViewModel.CharacterRarity)
                {
                    // i is declared outside the loop and shared by every iteration; copying it
                    // into j gives each lambda its own index instead of the value i has when the
                    // loop ends.
                    var j = i;
                    var star = rarityStarGrid.transform.GetChild(j);
                    grayOutTargets.Add(new GrayOutTarget
                    {
                        DefaultColorFunc = () => GetRarityStarColorOf(j),
                        Target = star.gameObject,
                        Mode = GrayOutTarget.GrayOutMode.Override
                    });
                }
            }
            // Added even when the sprite is inactive, so its colour is ready if the highlight
            // turns on.
            grayOutTargets.Add(new GrayOutTarget
            {
                DefaultColorFunc = GetMainColor,
                Target = specialFeatureSprite.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
        }

        /// <summary>
        /// Enabled only when the flag is on and the slot holds a character; a missing icon
        /// component is ignored.
        /// </summary>
        private void UpdateLongTapIcon()
        {
            if (uiLongTapIcon == null) return;
            uiLongTapIcon.enabled = IsLongTapIconEnabled &&
                ViewModel != null && ViewModel.HasCharacter;
        }

        /// <summary>
        /// Wraps the model's current character type in a new view model on every refresh; no model,
        /// or a model without a special-feature character, clears the type display.
        /// </summary>
        private void UpdateCharacterType()
        {
            if (ViewModel != null && ViewModel.SpecialFeatureUserCharacterModel != null)
            {
                characterTypeController.ViewModel = new CharacterTypeViewModel(ViewModel.SpecialFeatureUserCharacterModel.CurrentCharacterTypeModel);
            }
            else
            {
                characterTypeController.ViewModel = null;
            }
        }

        /// <summary>
        /// Shows and starts the clan name blink only when a character exists and IsClanNameShown is
        /// true; otherwise the clan sprite is deactivated.
        /// </summary>
        private void UpdateClanName()
        {
            if (clanNameSprite == null) return;
            if (ViewModel != null && ViewModel.HasCharacter && isClanNameShown)
            {
                NGUITools.SetActive(clanNameSprite.gameObject, true);
                clanNameLabel.text = ViewModel.CharacterClanName;
                // Loops the blink and starts it at the phase derived from the timeline, so slots
                // sharing a timeline blink together.
                clanNameAnimation[clanNameAnimationName].wrapMode = WrapMode.Loop;
                clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
                clanNameAnimation.Play(clanNameAnimationName);
                // Reapplies the phase at the end of the frame via
                // GetSyncClanNameBlinkAnimationRoutine.
                StartCoroutine(GetSyncClanNameBlinkAnimationRoutine());
            }
            else
            {
                NGUITools.SetActive(clanNameSprite.gameObject, false);
            }
        }

        /// <summary>
        /// Phase is elapsed time since the timeline's base time, wrapped to the clip length; base
        /// 10, now 13.5 and length 2 give 1.5.
        /// </summary>
        private float GetClanNameBlinkAnimationTime()
        {
            return (Time.time - timeLine.BaseTime) % clanNameAnimation[clanNameAnimationName].length;
        }

        IEnumerator GetSyncClanNameBlinkAnimationRoutine()
        {
            yield return new WaitForEndOfFrame();
            clanNameAnimation[clanNameAnimationName].time = GetClanNameBlinkAnimationTime();
            yield break;
        }

        /// <summary>
        /// Turns the special-feature highlight on or off and sets both corner sprites to full alpha
        /// or 0.01 to match.
        /// </summary>
        protected void UpdatedView()
        {
            if (IsSpecialFeatured)
            {
                NGUITools.SetActive(specialFeatureSprite.gameObject, true);
                specialFeatureAnimation[specialFeatureAnimationName].wrapMode = WrapMode.Loop;
                specialFeatureAnimation[specialFeatureAnimationName].time = GetSpecialFeatureBlinkAnimationTime();
                specialFeatureAnimation.Play(specialFeatureAnimationName);
                StartCoroutine(GetSyncSpecialFeatureBlinkAnimationRoutine());
                cornerLeftSprite.alpha = 1;
                cornerRightSprite.alpha = 1;
            }
            else
            {
                NGUITools.SetActive(specialFeatureSprite.gameObject, false);
                cornerLeftSprite.alpha = 0.01f;
                cornerRightSprite.alpha = 0.01f;
            }
        }

        /// <summary>
        /// Same wrapped phase as the clan name blink; with no timeline the blink starts at time
        /// zero.
        /// </summary>
        private float GetSpecialFeatureBlinkAnimationTime()
        {
            if (timeLine == null) return 0f;
            return (Time.time - timeLine.BaseTime) % specialFeatureAnimation[specialFeatureAnimationName].length;
        }

        /// <summary>
        /// Waits for the end of the frame, then writes the recomputed phase again.
        /// </summary>
        IEnumerator GetSyncSpecialFeatureBlinkAnimationRoutine()
        {
            yield return new WaitForEndOfFrame();
            specialFeatureAnimation[specialFeatureAnimationName].time = GetSpecialFeatureBlinkAnimationTime();
            yield break;
        }

        #endregion
    }
}
