/*
 * Shows one user character as a list cell and turns touch input into events. The cell draws a
 * masked thumbnail, a frame, an attribute mark, rarity stars and a status badge. GetInitializer
 * binds the cache, character, optional TimeLine and badge timer, then calls UpdateView, which
 * refreshes every visual part in a fixed order. Two lists built during updates hold shared state.
 * grayOutTargets is rebuilt by UpdateView and read by SetGrayOut and Blink. switchingBadgeSprites
 * is handed to the switching badge component and refilled by UpdateBadges. TimeLine suspend and
 * resume stop and restart the badge switching.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Animation;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// Each input hook (OnTap, OnPress, OnDragging and so on) raises a matching event. Every event
    /// starts as an empty lambda, so raising it needs no null check even when nothing has
    /// subscribed.
    /// </summary>
    public class ListSpecialFeatureUserCharacterController : GameBehaviour
    {
        /// <summary>
        /// Pairs a widget object with a way to darken it and a function that gives the colour to
        /// restore when the gray-out ends.
        /// </summary>
        public class GrayOutTarget
        {
            public enum GrayOutMode
            {
                /// <summary>
                /// Replaces the colour with a fixed opaque gray.
                /// </summary>
                Override,
                /// <summary>
                /// Subtracts a fixed amount from the widget's current RGB and leaves alpha
                /// unchanged.
                /// </summary>
                Blend
            }

            /// <summary>
            /// Called when the gray-out is lifted, so the restored colour follows the cell's state
            /// at that moment rather than when the target was built.
            /// </summary>
            public Func<Color> DefaultColorFunc { get; set; }
            public GameObject Target { get; set; }
            public GrayOutMode Mode { get; set; }
        }

        [SerializeField] UISprite backgroundSprite;
        [SerializeField] UISprite frameSprite;
        [SerializeField] UITexture characterTexture;
        [SerializeField] UISprite attributeMarkSprite;
        [SerializeField] GameObject rarityStarGrid;

        [SerializeField] UIAtlas deckUIAtlas;

        [SerializeField] GameObject rarityStarPrefab;
        [SerializeField] Shader transparentColoredWithMaskShader;

        [SerializeField] UISprite newBadgeSprite;
        [SerializeField] UISprite favoriteBadgeSprite;
        [SerializeField] UISprite protectedBadgeSprite;
        [SerializeField] UISprite organizedBadgeSprite;
        [SerializeField] UISwitchingSprite switchingBadgeSprite;
        /// <summary>
        /// The same list instance is assigned to switchingBadgeSprite.Sprites in GetInitializer.
        /// UpdateBadges clears and refills it in place, so the component sees new entries without
        /// being reassigned.
        /// </summary>
        private IList<SwitchingSprite> switchingBadgeSprites = new List<SwitchingSprite>();

        [SerializeField] Animation contentAnimation;

        [SerializeField] string frameSpriteName = "CharacterFrameS";

        public event Action Initialized = () => { };
        public event Action ViewUpdated = () => { };

        /// <summary>
        /// Raised by the SpecialFeatureUserCharacter setter only when the bound reference actually
        /// changes.
        /// </summary>
        public event Action<ISpecialFeatureUserCharacter> UserCharacterSet = (a) => { };
        public event Action<ListSpecialFeatureUserCharacterController, bool> Press = (a, b) => { };
        public event Action<ListSpecialFeatureUserCharacterController> Tapped = (a) => { };
        public event Action<ListSpecialFeatureUserCharacterController> LongTapped = (a) => { };
        public event Action<ListSpecialFeatureUserCharacterController> BeginSwipe = (a) => { };
        public event Action<ListSpecialFeatureUserCharacterController, Vector2> Dragging = (a, b) => { };

        /// <summary>
        /// Binding the same object again does not raise UserCharacterSet.
        /// </summary>
        public ISpecialFeatureUserCharacter SpecialFeatureUserCharacter
        {
            get
            {
                return userCharacter;
            }
            private set
            {
                if (userCharacter != value)
                {
                    userCharacter = value;
                    UserCharacterSet(value);
                }
            }
        }

        /// <summary>
        /// The setter always refreshes the badges, even when the value is unchanged.
        /// </summary>
        public bool IsOrganizedInDeck
        {
            get
            {
                return isOrganizedInDeck;
            }
            set
            {
                isOrganizedInDeck = value;
                UpdateBadges();
            }
        }

        public bool IsFavorite
        {
            get
            {
                return isFavorite;
            }
            set
            {
                isFavorite = value;
                UpdateBadges();
            }
        }

        public Vector3 WorldCharacterCenter
        {
            get
            {
                return characterTexture.worldCenter;
            }
        }

        /// <summary>
        /// Seconds to wait before the appearance animation plays. It is read each time
        /// OnBeingDisplayed starts a run.
        /// </summary>
        public float BeingDisplayedAnimationDelay { get; set; }

        IResourceCache resourceCache;
        ISpecialFeatureUserCharacter userCharacter;
        bool isOrganizedInDeck;
        bool isFavorite;

        UILongTapIcon uiLongTapIcon;
        TimeLine timeLine;
        /// <summary>
        /// Supplies the shared switching timing. When it is null, SyncBadgeSpriteTiming does
        /// nothing.
        /// </summary>
        Func<SwitchingTimingInfo> badgeSpriteTimer;

        /// <summary>
        /// Kept so that a later OnBeingDisplayed or OnBeingHidden can stop a run that is still
        /// pending.
        /// </summary>
        IEnumerator beingDisplayedAnimationRoutine;

        protected virtual void Awake()
        {
            uiLongTapIcon = GetComponent<UILongTapIcon>();
        }

        /// <summary>
        /// Removes the handlers so the TimeLine no longer calls into this destroyed cell.
        /// </summary>
        public void OnDestroy()
        {
            if (timeLine != null)
            {
                timeLine.Suspended -= SuspendedAnimation;
                timeLine.Resumed -= ResumedAnimation;
            }
        }

        /// <summary>
        /// The body runs only when the enumerator is advanced, and it finishes in the first
        /// MoveNext. Calling it again rebinds the cell, and the handlers on the previous TimeLine
        /// are removed first so they are not attached twice.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, ISpecialFeatureUserCharacter userCharacter, TimeLine timeLine = null, Func<SwitchingTimingInfo> switchingBadgeSpriteTimer = null)
        {
            if (this.timeLine != null)
            {
                this.timeLine.Suspended -= SuspendedAnimation;
                this.timeLine.Resumed -= ResumedAnimation;
            }

            this.resourceCache = resourceCache;
            // Assigned through the property so that UserCharacterSet fires when the character
            // changes.
            SpecialFeatureUserCharacter = userCharacter;
            this.timeLine = timeLine;
            badgeSpriteTimer = switchingBadgeSpriteTimer;

            if (switchingBadgeSprite != null)
            {
                switchingBadgeSprite.Sprites = switchingBadgeSprites;
            }

            // UpdateView loads textures through resourceCache, so the cache must be assigned
            // before this call.
            UpdateView();

            if (timeLine != null)
            {
                this.timeLine.Suspended += SuspendedAnimation;
                this.timeLine.Resumed += ResumedAnimation;

                // A TimeLine that is already suspended will not raise Suspended again, so the
                // stopped state is applied here directly.
                if (this.timeLine.IsSuspended)
                {
                    SuspendedAnimation();
                }
            }

            Initialized();

            yield break;
        }

        /// <summary>
        /// The order matters. UpdateRarityStar creates the star children before UpdateGrayOutTarget
        /// looks them up by index. UpdateBadges also relies on the switching list that
        /// GetInitializer has handed to the component.
        /// </summary>
        public void UpdateView()
        {
            UpdateBackgroundSprite();
            UpdateCharacterSprite();
            UpdateFrameSprite();
            UpdateFrameChildrenSprites();
            UpdateAttributeMarkSprite();
            UpdateRarityStar();
            UpdateGrayOutTarget();
            UpdateBadges();
            UpdateUILongTapIcon();

            ViewUpdated();
        }

        public void OnTap()
        {
            Tapped(this);
        }

        public void OnLongTap()
        {
            LongTapped(this);
        }

        /// <summary>
        /// Replaces every LongTapped subscriber with an empty handler.
        /// </summary>
        public void ClearLongTap()
        {
            LongTapped = (a) => { };
        }

        public void OnBeginSwipe()
        {
            BeginSwipe(this);
        }

        public void OnDragging(Vector2 delta)
        {
            Dragging(this, delta);
        }

        public void OnPress(bool isDown)
        {
            Press(this, isDown);
        }

        /// <summary>
        /// Each target tweens over 0.05 s. Targets whose object is null are skipped.
        /// </summary>
        public void SetGrayOut(bool isGrayOut)
        {
            if (isGrayOut)
            {
                foreach (var grayOutTarget in grayOutTargets)
                {
                    if (grayOutTarget.Target == null)
                    {
                        continue;
                    }

                    var widget = grayOutTarget.Target.gameObject.GetComponent<UIWidget>();

                    Color toColor;
                    
                    // Example: an opaque white widget (1, 1, 1, 1) becomes roughly (0.549, 0.549,
                    // 0.549, 1).
                    if (grayOutTarget.Mode == GrayOutTarget.GrayOutMode.Blend)
                    {
                        toColor = widget.color;
                        toColor.r -= 0.4509804f;
                        toColor.g -= 0.4509804f;
                        toColor.b -= 0.4509804f;
                    }
                    else if (grayOutTarget.Mode == GrayOutTarget.GrayOutMode.Override)
                    {
                        toColor = new Color32(140, 140, 140, 255);
                    }
                    else
                    {
                        // Only a GrayOutMode value outside its two named members can reach this
                        // branch.
                        throw new Exception("Invalid mode!");
                    }

                    TweenColor.Begin(grayOutTarget.Target, 0.05f, toColor);
                }
            }
            else
            {
                foreach (var grayOutTarget in grayOutTargets)
                {
                    if (grayOutTarget.Target == null)
                    {
                        continue;
                    }

                    // The colour comes from DefaultColorFunc at this moment, so a star restores to
                    // its current rarity colour.
                    TweenColor.Begin(grayOutTarget.Target, 0.05f, grayOutTarget.DefaultColorFunc());
                }
            }
        }

        /// <summary>
        /// Enlarges the cell to 110% in X and Y, or returns it to 100%, over 0.05 s. Z stays at 1.
        /// </summary>
        public void SetEnlarged(bool isEnlarged)
        {
            if (isEnlarged)
            {
                TweenScale.Begin(gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
            }
            else
            {
                TweenScale.Begin(gameObject, 0.05f, new Vector3(1f, 1f, 1f));
            }
        }

        /// <summary>
        /// The curve rises to 1 at its midpoint and falls back to 0. The scale therefore peaks at
        /// 1.05 halfway through the 0.1 s and ends at the scale it had when the tween began. The
        /// tween component is destroyed when it finishes.
        /// </summary>
        public void Bounce()
        {
            var scale = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
            scale.animationCurve = new AnimationCurve
            (
                new Keyframe(0f, 0f),
                new Keyframe(0.5f, 1f),
                new Keyframe(1f, 0f)
            );
            scale.AddOnFinished(() => Destroy(scale));
        }

        /// <summary>
        /// Each gray-out target pulses twice toward a semi-transparent gray over 0.4 s and ends at
        /// its starting colour, because the curve ends at 0. The callback runs at most once.
        /// </summary>
        public void Blink(Action callback = null)
        {
            bool started = false;
            var called = false;

            EventDelegate.Callback onFinished = () =>
            {
                if (callback != null && !called)
                {
                    callback();
                    called = true;
                }
            };

            foreach (var grayOutTarget in grayOutTargets)
            {
                if (grayOutTarget.Target == null)
                {
                    continue;
                }
                
                var tween = TweenColor.Begin(grayOutTarget.Target, 0.4f, new Color32(140, 140, 140, 200));

                tween.animationCurve = new AnimationCurve
                (
                    new Keyframe(0f, 0f),
                    new Keyframe(0.25f, 1f),
                    new Keyframe(0.5f, 0f),
                    new Keyframe(0.75f, 1f),
                    new Keyframe(1f, 0f)
                );

                // Only the first non-null target's tween gets the finish handler. If no target has
                // an object, the callback never runs.
                if (!started)
                {
                    tween.SetOnFinished(onFinished);
                    started = true;
                }

                // Remove the tween when it ends, so later colour tweens on this object do not
                // reuse the pulse curve.
                tween.AddOnFinished(() => Destroy(tween));
            }
        }

        /// <summary>
        /// Freezes the badge alternation while the TimeLine is suspended.
        /// </summary>
        void SuspendedAnimation()
        {
            switchingBadgeSprite.Stopped = true;
        }

        /// <summary>
        /// After the badge restarts, the timing from badgeSpriteTimer is applied again.
        /// </summary>
        void ResumedAnimation()
        {
            switchingBadgeSprite.Stopped = false;
            SyncBadgeSpriteTiming();
        }

        /// <summary>
        /// Does nothing unless a timer was passed to GetInitializer. The timing is applied at the
        /// end of the frame by GetBadgeSpriteSynchronizer.
        /// </summary>
        public void SyncBadgeSpriteTiming()
        {
            if (badgeSpriteTimer != null)
            {
                StartCoroutine(GetBadgeSpriteSynchronizer());
            }
        }

        public void SetBadgeSpriteTiming(SwitchingTimingInfo timingInfo)
        {
            switchingBadgeSprite.SetTimingInfo(timingInfo);
        }

        /// <summary>
        /// Stops any run still pending and starts a new one, so repeated calls replay the animation
        /// from its start.
        /// </summary>
        public void OnBeingDisplayed()
        {
            if (beingDisplayedAnimationRoutine != null)
            {
                StopCoroutine(beingDisplayedAnimationRoutine);
            }

            beingDisplayedAnimationRoutine = GetBeingDisplayedRoutine(BeingDisplayedAnimationDelay);
            StartCoroutine(beingDisplayedAnimationRoutine);
        }

        /// <summary>
        /// Acts only after a run has been started. It then stops the clip and calls SampleEnd on
        /// it. The stored routine is cleared only when the animation and its clip both exist.
        /// </summary>
        public void OnBeingHidden()
        {
            if (beingDisplayedAnimationRoutine != null)
            {
                StopCoroutine(beingDisplayedAnimationRoutine);

                if (contentAnimation == null)
                {
                    return;
                }

                var animState = contentAnimation["ListedCharacterBeingDisplayed"];

                if (animState == null)
                {
                    return;
                }

                contentAnimation.Stop("ListedCharacterBeingDisplayed");
                contentAnimation.SampleEnd("ListedCharacterBeingDisplayed");

                beingDisplayedAnimationRoutine = null;
            }
        }

        /// <summary>
        /// Calls SampleBegin on the clip, waits one frame and then the delay (skipped when it is
        /// zero or negative), and plays the clip once from time 0 at normal speed.
        /// </summary>
        IEnumerator GetBeingDisplayedRoutine(float delay)
        {
            if (contentAnimation == null)
            {
                yield break;
            }

            var state = contentAnimation["ListedCharacterBeingDisplayed"];
            if (state == null)
            {
                yield break;
            }

            contentAnimation.SampleBegin("ListedCharacterBeingDisplayed");

            yield return null;

            if (0f < delay)
            {
                yield return new WaitForSeconds(delay);
            }

            state.speed = 1f;
            state.time = 0f;
            state.wrapMode = WrapMode.Once;
            contentAnimation.Play("ListedCharacterBeingDisplayed");
        }

        IEnumerator GetBadgeSpriteSynchronizer()
        {
            // Waits until the end of the frame before asking the timer for timing info.
            yield return new WaitForEndOfFrame();
            SetBadgeSpriteTiming(badgeSpriteTimer());
        }

        void UpdateBackgroundSprite()
        {
            backgroundSprite.spriteName = GetBackgroundSpriteName();
        }

        /// <summary>
        /// Two textures load asynchronously. The material is built only after both have arrived and
        /// while the cell still shows the same CharacterID. Example: the cell is bound to character
        /// A and rebound to B before A's textures return. A's callbacks compare A's ID with B's and
        /// build nothing.
        /// </summary>
        void UpdateCharacterSprite()
        {
            // Destroy material to avoid memory leak
            var material = characterTexture.material;
            if (material != null)
            {
                Destroy(material);
            }

            // Cleared so the previous character's image does not stay visible while the new
            // textures load.
            characterTexture.mainTexture = null;

            if (SpecialFeatureUserCharacter != null)
            {
                Texture2D baseTex = null, maskTex = null;

                var characterID = SpecialFeatureUserCharacter.CharacterID;

                // Type 0 stores the base texture and type 1 stores the mask. Only these two values
                // are passed below, and any other value throws.
                Action<Texture2D, int> textureLoaded = (texture, type) =>
                {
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

                    // baseTex and maskTex are locals captured by this closure, so each call waits
                    // only for its own pair of loads.
                    if (baseTex != null && maskTex != null && SpecialFeatureUserCharacter != null && SpecialFeatureUserCharacter.CharacterID == characterID)
                    {
                        var newMaterial = new Material(transparentColoredWithMaskShader);

                        characterTexture.mainTexture = baseTex;
                        newMaterial.SetTexture("_BaseTex", baseTex);
                        newMaterial.SetTexture("_MaskTex", maskTex);
                        characterTexture.material = newMaterial;
                    }
                };

                resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(SpecialFeatureUserCharacter.CharacterID), (texture) =>
                {
                    textureLoaded(texture, 0);
                });

                resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(SpecialFeatureUserCharacter.CharacterID), (texture) =>
                {
                    textureLoaded(texture, 1);
                });
            }
        }

        /// <summary>
        /// The atlas is swapped only when a deck atlas is assigned. The sprite name always comes
        /// from frameSpriteName.
        /// </summary>
        void UpdateFrameSprite()
        {
            if (frameSprite != null)
            {
                if ((deckUIAtlas != null))
                {
                    frameSprite.atlas = deckUIAtlas;
                }

                frameSprite.spriteName = GetFrameSpriteName();
            }
        }

        /// <summary>
        /// When a character is bound, hides every active child UISprite under the frame except the
        /// frame itself.
        /// </summary>
        void UpdateFrameChildrenSprites()
        {
            if (frameSprite != null && SpecialFeatureUserCharacter != null)
            {
                foreach (var sprite in frameSprite.transform.GetComponentsInChildren<UISprite>())
                {
                    if (sprite != frameSprite)
                    {
                        sprite.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows no sprite when no character is bound. Otherwise the name is built from the
        /// attribute ID. Example: ID 3 gives "AttributeMark3".
        /// </summary>
        void UpdateAttributeMarkSprite()
        {
            if (attributeMarkSprite == null)
            {
                return;
            }

            if (SpecialFeatureUserCharacter == null)
            {
                attributeMarkSprite.spriteName = string.Empty;
            }
            else
            {
                attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(SpecialFeatureUserCharacter.AttributeID);
            }
        }

        /// <summary>
        /// Does nothing unless all four badge sprites are assigned. It then hides every badge,
        /// clears the switching list and shows the first case that matches, checked in this order:
        /// organized+protected, favorite+protected, organized, favorite, protected, new.
        /// </summary>
        void UpdateBadges()
        {
            if (organizedBadgeSprite == null || newBadgeSprite == null || protectedBadgeSprite == null || favoriteBadgeSprite == null)
            {
                return;
            }

            NGUITools.SetActive(organizedBadgeSprite.gameObject, false);
            NGUITools.SetActive(favoriteBadgeSprite.gameObject, false);
            NGUITools.SetActive(newBadgeSprite.gameObject, false);
            NGUITools.SetActive(protectedBadgeSprite.gameObject, false);

            switchingBadgeSprites.Clear();

            if (SpecialFeatureUserCharacter == null)
            {
                return;
            }

            // Both combined cases activate the organized badge object and fill the switching list
            // with two entries, the second being ProtectedBadge offset by (-12, -8). They then
            // restart the animation and resynchronise its timing. switchingBadgeSprite must be
            // assigned for these cases.
            if (IsOrganizedInDeck && SpecialFeatureUserCharacter.IsProtected)
            {
                NGUITools.SetActive(organizedBadgeSprite.gameObject, true);

                switchingBadgeSprites.Add(new SwitchingSprite { Atlas = switchingBadgeSprite.Sprite.atlas, SpriteName = "OrganizedBadge", LocalPosition = Vector3.zero });
                switchingBadgeSprites.Add(new SwitchingSprite { Atlas = switchingBadgeSprite.Sprite.atlas, SpriteName = "ProtectedBadge", LocalPosition = new Vector3(-12, -8, 0) });

                switchingBadgeSprite.ResetAnimation();
                SyncBadgeSpriteTiming();
            }
            else if (IsFavorite && SpecialFeatureUserCharacter.IsProtected)
            {
                NGUITools.SetActive(organizedBadgeSprite.gameObject, true);

                switchingBadgeSprites.Add(new SwitchingSprite { Atlas = switchingBadgeSprite.Sprite.atlas, SpriteName = "FavoriteBadge", LocalPosition = Vector3.zero });
                switchingBadgeSprites.Add(new SwitchingSprite { Atlas = switchingBadgeSprite.Sprite.atlas, SpriteName = "ProtectedBadge", LocalPosition = new Vector3(-12, -8, 0) });

                switchingBadgeSprite.ResetAnimation();
                SyncBadgeSpriteTiming();
            }
            else if (IsOrganizedInDeck)
            {
                // Sets the organized badge back to a fully opaque OrganizedBadge at its native
                // atlas size and at the local origin.
                NGUITools.SetActive(organizedBadgeSprite.gameObject, true);

                organizedBadgeSprite.spriteName = "OrganizedBadge";
                organizedBadgeSprite.alpha = 1;
                organizedBadgeSprite.width = organizedBadgeSprite.atlas.GetSprite("OrganizedBadge").width;
                organizedBadgeSprite.height = organizedBadgeSprite.atlas.GetSprite("OrganizedBadge").height;
                organizedBadgeSprite.gameObject.transform.localPosition = Vector3.zero;
            }
            else if (IsFavorite)
            {
                NGUITools.SetActive(favoriteBadgeSprite.gameObject, true);
            }
            else if (SpecialFeatureUserCharacter.IsProtected)
            {
                NGUITools.SetActive(protectedBadgeSprite.gameObject, true);
            }
            else if (SpecialFeatureUserCharacter.IsNew)
            {
                NGUITools.SetActive(newBadgeSprite.gameObject, true);
            }
        }

        /// <summary>
        /// Creates the stars only when the grid is empty. It adds MaxRarity stars one depth above
        /// the character texture, with star i at x = i * RarityStarInterval. Every star is then
        /// coloured instantly by GetRarityStarColorOf.
        /// </summary>
        void UpdateRarityStar()
        {
            if (rarityStarGrid.transform.childCount == 0)
            {
                var centerDepth = characterTexture.depth + 1;
                var intervalCoord = 0;

                for (byte i = 0; i < Rarity.MaxRarity; i++)
                {
                    var instance = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
                    var widget = instance.GetComponent<UIWidget>();

                    widget.depth = centerDepth;

                    instance.transform.localPosition = new Vector3(intervalCoord, 0f);

                    intervalCoord += Rarity.RarityStarInterval;
                }
            }

            // GetChild indexes 0 to MaxRarity-1 here and in UpdateGrayOutTarget, so the grid must
            // hold at least that many children, with the stars first.
            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                var rarityStar = rarityStarGrid.transform.GetChild(i);
                TweenColor.Begin(rarityStar.gameObject, 0f, GetRarityStarColorOf(i));
            }
        }

        void UpdateUILongTapIcon()
        {
            if (uiLongTapIcon == null)
            {
                return;
            }

            // Long tap is enabled only while a character is bound.
            uiLongTapIcon.enabled = SpecialFeatureUserCharacter != null;
        }

        /// <summary>
        /// Example: with Rarity 3, indexes 0 to 2 get opaque white and the rest get fully
        /// transparent white. With no character bound, every star is transparent.
        /// </summary>
        Color GetRarityStarColorOf(int index)
        {
            return SpecialFeatureUserCharacter == null
                ? new Color32(255, 255, 255, 0)
                : index < SpecialFeatureUserCharacter.Rarity
                  ? new Color32(255, 255, 255, 255)
                  : new Color32(255, 255, 255, 0);
        }

        /// <summary>
        /// Sets the character texture and the background to the main colour at once, using
        /// zero-duration tweens.
        /// </summary>
        void UpdateMainColor()
        {
            SetCharacterTextureColor(GetMainColor());
            SetBackgroundTextureColor(GetMainColor());
        }

        /// <summary>
        /// Both the main colour and the default colour are opaque white, which is also the restore
        /// colour for the texture and background gray-out targets.
        /// </summary>
        Color GetMainColor()
        {
            return GetDefaultColor();
        }

        Color GetDefaultColor()
        {
            return new Color32(255, 255, 255, 255);
        }

        void SetCharacterTextureColor(Color color)
        {
            TweenColor.Begin(characterTexture.gameObject, 0f, color);
        }

        void SetBackgroundTextureColor(Color color)
        {
            TweenColor.Begin(backgroundSprite.gameObject, 0f, color);
        }

        string GetBackgroundSpriteName()
        {
            return "CharacterBackgroundS";
        }

        string GetFrameSpriteName()
        {
            return frameSpriteName;
        }

        string GetAttributeMarkSpriteName(uint attributeID)
        {
            return string.Format("AttributeMark{0}", attributeID);
        }

        /// <summary>
        /// Rebuilt by UpdateView. Before the first UpdateView, SetGrayOut and Blink find no targets
        /// and do nothing.
        /// </summary>
        IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

        /// <summary>
        /// Always includes the character texture and the background, plus only the stars below the
        /// character's rarity. Hidden stars are left out because Override gray is opaque and would
        /// make them visible.
        /// </summary>
        void UpdateGrayOutTarget()
        {
            grayOutTargets.Clear();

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

            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                if (SpecialFeatureUserCharacter != null && i < SpecialFeatureUserCharacter.Rarity)
                {
                    var rarityStar = rarityStarGrid.transform.GetChild(i);

                    // The for-loop variable is shared across iterations, so each lambda captures
                    // its own copy of the star index.
                    byte copy = i;

                    grayOutTargets.Add(new GrayOutTarget
                        {
                            DefaultColorFunc = () => GetRarityStarColorOf(copy),
                            Target = rarityStar.gameObject,
                            Mode = GrayOutTarget.GrayOutMode.Override
                        });
                }
            }
        }
    }
}
