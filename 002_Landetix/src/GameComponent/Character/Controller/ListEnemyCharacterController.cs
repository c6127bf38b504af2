/*
 * Shows one enemy character as a list cell, with a thumbnail, a background, a frame, an attribute
 * mark and a row of rarity stars. GetInitializer stores the resource cache and the character, then
 * builds every visual in a fixed order and raises Initialized. Input handlers forward taps,
 * presses, swipes and drags through events that carry this controller. SetGrayOut, Blink,
 * SetEnlarged and Bounce then animate the cell with short NGUI tweens. Gray-out and blink act only
 * on the grayOutTargets list, which UpdateGrayOutTarget rebuilds after the rarity stars exist.
 */
using Landetix.Model.WarField;
using Landetix.Library.Resource;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    public class ListEnemyCharacterController : GameBehaviour
    {
        /// <summary>
        /// When false, the background sprite name set in the inspector is kept and
        /// UpdateBackgroundSprite leaves it alone.
        /// </summary>
        [SerializeField]
        private bool changeDynamicBackgroundSprite = true;
        [SerializeField]
        private UISprite backgroundSprite;

        /// <summary>
        /// When false, the frame sprite name set in the inspector is kept; the frame sprite itself
        /// may also be left unassigned.
        /// </summary>
        [SerializeField]
        private bool changeDynamicFrameSprite = true;
        [SerializeField]
        private UISprite frameSprite;

        [SerializeField]
        private UITexture characterTexture;
        [SerializeField]
        private UISprite attributeMarkSprite;
        [SerializeField]
        private GameObject rarityStarGrid;
        [SerializeField]
        private UIAtlas deckUIAtlas;
        [SerializeField]
        private GameObject rarityStarPrefab;

        [SerializeField]
        private Shader transparentColoredWithMaskShader;

        /// <summary>
        /// Assigned in GetInitializer and needed by UpdateCharacterSprite to load the thumbnail and
        /// its mask.
        /// </summary>
        private IResourceCache resourceCache;

        private EnemyCharacter character;

        /// <summary>
        /// Widgets that gray-out and blink recolor. It stays empty until GetInitializer has run, so
        /// SetGrayOut and Blink do nothing before that.
        /// </summary>
        private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

        /// <summary>
        /// Pairs a widget's GameObject with how to gray it and how to restore it. DefaultColorFunc
        /// is evaluated when the gray-out is lifted, so the restored color reflects the state at
        /// that moment.
        /// </summary>
        public class GrayOutTarget
        {
            public GrayOutTarget()
            {
            }

            public Func<Color> DefaultColorFunc { get; set; }

            public GameObject Target { get; set; }
            public GrayOutMode Mode { get; set; }

            public enum GrayOutMode
            {
                Override,
                Blend
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event Action Initialized =
            () => { };

        public event Action<EnemyCharacter> CharacterSet =
            (_) => { };

        public event Action<ListEnemyCharacterController, bool> Press =
            (_, __) => { };

        public event Action<ListEnemyCharacterController> Tapped =
            (_) => { };
        public event Action<ListEnemyCharacterController> LongTapped =
           (_) => { };
        public event Action<ListEnemyCharacterController> BeginSwipe =
            (_) => { };
        public event Action<ListEnemyCharacterController, Vector2> Dragging =
            (_, __) => { };

        public EnemyCharacter Character
        {
            get
            {
                return character;
            }

            // Raises CharacterSet only when the value actually differs. GetInitializer writes the
            // field directly, so initialization does not raise this event.
            private set
            {
                if (character != value)
                {
                    character = value;
                    CharacterSet(value);
                }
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
        /// Runs all its work in the first step and yields nothing. UpdateRarityStar must come
        /// before UpdateGrayOutTarget, because the gray-out list reads star children that
        /// UpdateRarityStar creates. Initialized fires once these calls return, but the thumbnail
        /// textures arrive through resource cache callbacks whose timing is up to the cache.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache,
                                          EnemyCharacter character)
        {
            this.resourceCache = resourceCache;
            this.character = character;

            UpdateBackgroundSprite();
            UpdateCharacterSprite();
            UpdateFrameSprite();
            InitializeAttributeMark();
            UpdateRarityStar();
            UpdateGrayOutTarget();

            Initialized();

            yield break;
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

        public void OnDragging(Vector2 delta)
        {
            Dragging(this, delta);
        }

        public void OnPress(bool isDown)
        {
            Press(this, isDown);
        }

        public void SetGrayOut(bool isGrayOut)
        {
            // Targets with a destroyed or missing GameObject are skipped in both branches.
            if (isGrayOut)
            {
                foreach (var target in grayOutTargets)
                {
                    if (target.Target == null)
                    {
                        continue;
                    }

                    var targetWidget = target.Target.gameObject.GetComponent<UIWidget>();
                    Color color;
                    // Blend darkens the widget's current color; for example a white widget goes
                    // from 1.0 to about 0.549 per channel, keeping its alpha. Override sets opaque
                    // gray 140/140/140 whatever the current color is.
                    if (target.Mode == GrayOutTarget.GrayOutMode.Blend)
                    {
                        color = targetWidget.color;
                        color.r -= 0.4509804f;
                        color.g -= 0.4509804f;
                        color.b -= 0.4509804f;
                    }
                    else if (target.Mode == GrayOutTarget.GrayOutMode.Override)
                    {
                        color = new Color32(140, 140, 140, 255);
                    }
                    else
                    {
                        throw new Exception("Invalid mode!");
                    }

                    // The 0.05 second tween gives a quick fade rather than an instant switch.
                    TweenColor.Begin(target.Target, 0.05f, color);
                }
            }
            else
            {
                foreach (var target in grayOutTargets)
                {
                    if (target.Target == null)
                    {
                        continue;
                    }

                    // Restores each target to the color its function returns now, for example
                    // white for the texture and background, or the star's rarity color.
                    TweenColor.Begin(target.Target,
                                     0.05f,
                                     target.DefaultColorFunc());
                }
            }
        }

        public void SetEnlarged(bool isEnlarged)
        {
            if (isEnlarged)
            {
                // Scales only x and y by 10%; z stays 1.
                TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
            }
            else
            {
                TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1, 1, 1));
            }
        }

        public void Bounce()
        {
            var tween = TweenScale.Begin(this.gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
            // The curve rises to 1 at the midpoint and falls back to 0, so over 0.1 seconds the
            // cell swells toward 1.05 and returns to the scale it started from.
            tween.animationCurve = new AnimationCurve(new Keyframe(0, 0),
                                                      new Keyframe(0.5f, 1),
                                                      new Keyframe(1, 0));
        }

        public void Blink(Action callback = null)
        {
            // callbackを一番最後に呼ぶためのHack
            var appendCallback = false;
            // Guards the callback so it runs at most once, even if the finished delegate fires
            // more than once.
            var called = false;
            var realCallback = new EventDelegate.Callback(() =>
            {
                if (callback != null && !called)
                {
                    callback();
                    called = true;
                }
            });
            foreach (var target in grayOutTargets)
            {
                if (target.Target == null)
                {
                    continue;
                }

                var tween = TweenColor.Begin(target.Target,
                                             0.4f,
                                             new Color32(140, 140, 140, 200));
                // The curve 0,1,0,1,0 over 0.4 seconds makes two pulses toward translucent gray,
                // each 0.2 seconds, and ends at the starting color.
                tween.animationCurve = new AnimationCurve(new Keyframe(0, 0),
                                                          new Keyframe(0.25f, 1),
                                                          new Keyframe(0.5f, 0),
                                                          new Keyframe(0.75f, 1),
                                                          new Keyframe(1f, 0));
                // The callback is attached to the first non-null target only; all tweens share the
                // same duration, so that one finishes together with the rest. With no usable
                // targets the callback is never called.
                if (!appendCallback)
                {
                    tween.SetOnFinished(realCallback);
                    appendCallback = true;
                }
            }
        }

        private void InitializeAttributeMark()
        {
            // An empty sprite name shows no attribute mark when there is no character.
            if (Character == null)
            {
                attributeMarkSprite.spriteName = string.Empty;
                return;
            }

            attributeMarkSprite.spriteName = GetAttributeMarkSpriteName(Character.AttributeID);
        }

        private void UpdateBackgroundSprite()
        {
            if (!changeDynamicBackgroundSprite)
            {
                return;
            }

            if (Character == null)
            {
                backgroundSprite.spriteName = GetBackgroundSpriteName(null);
                return;
            }

            backgroundSprite.spriteName = GetBackgroundSpriteName((Character.AttributeID));
        }

        private void UpdateCharacterSprite()
        {
            // Any material assigned earlier was created by this method, so it is destroyed before
            // loading to avoid leaking one per update.
            var material = characterTexture.material;
            if (material != null)
            {
                Destroy(material);
            }

            if (Character == null)
            {
                characterTexture.mainTexture = null;
                return;
            }

            Texture2D baseTex = null;
            Texture2D maskTex = null;

            var characterID = Character.CharacterID;
            // Collects the two textures, type 0 for the base and type 1 for the mask, in whichever
            // order the loads complete. The material is built only after both have arrived.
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

                // The captured ID check drops results that belong to a character shown earlier, so
                // a late load cannot overwrite the current thumbnail.
                if (baseTex != null &&
                    maskTex != null &&
                    Character != null &&
                    Character.CharacterID == characterID)
                {
                    // The mask shader combines _BaseTex and _MaskTex; mainTexture is also set to
                    // the base so the widget has a texture to size and draw.
                    var readyMaterial = new Material(transparentColoredWithMaskShader);

                    characterTexture.mainTexture = baseTex;
                    readyMaterial.SetTexture("_BaseTex", baseTex);
                    readyMaterial.SetTexture("_MaskTex", maskTex);
                    characterTexture.material = readyMaterial;
                }
            };

            resourceCache.GetResourceAsync<Texture2D>(Path.Character.Thumbnail(Character.CharacterID),
                                                      (texture) =>
                                                      {
                                                          textureLoaded(texture, 0);
                                                      });
            resourceCache.GetResourceAsync<Texture2D>(Path.Character.ThumbnailMask(Character.CharacterID),
                                           (texture) =>
                                           {
                                               textureLoaded(texture, 1);
                                           });
        }

        private void UpdateFrameSprite()
        {
            // Unlike the background, the frame is optional, so a prefab without one simply skips
            // this step.
            if (frameSprite == null)
            {
                return;
            }

            if (!changeDynamicFrameSprite)
            {
                return;
            }

            if (Character == null)
            {
                frameSprite.spriteName = GetFrameSpriteName(null);
                return;
            }

            frameSprite.spriteName = GetFrameSpriteName(Character.AttributeID);
        }

        private void UpdateRarityStar()
        {
            // Stars are created only on the first call and reused afterwards. They are spaced by
            // RarityStarInterval along x and drawn one depth above the thumbnail so they appear
            // over it.
            if (rarityStarGrid.transform.childCount == 0)
            {
                // Initial instanciate
                var currentPosition = 0;
                var depth = characterTexture.depth + 1;
                for (byte i = 0; i < Rarity.MaxRarity; ++i)
                {
                    var star = NGUITools.AddChild(rarityStarGrid, rarityStarPrefab);
                    var widget = star.GetComponent<UIWidget>();
                    widget.depth = depth;
                    star.transform.localPosition = new Vector3(currentPosition, 0, 0);
                    currentPosition += Rarity.RarityStarInterval;
                }
            }

            // A zero-duration tween sets each star's color at once; stars past the rarity become
            // fully transparent rather than being removed.
            for (byte i = 0; i < Rarity.MaxRarity; ++i)
            {
                Transform star = rarityStarGrid.transform.GetChild(i);
                TweenColor.Begin(star.gameObject, 0, GetRarityStarColorOf(i));
            }
        }

        private Color GetRarityStarColorOf(int index)
        {
           // White and opaque for stars below the rarity, transparent otherwise. For example, with
           // Rarity 3, stars 0 to 2 show and the rest are hidden; with no character every star is
           // hidden.
           var color =  Character == null
                        ? new Color32(0xff, 0xff, 0xff, 0x00)
                        : index < Character.Rarity
                            ? new Color32(0xff, 0xff, 0xff, 0xff)
                            : new Color32(0xff, 0xff, 0xff, 0x00);
            return color;           
        }

        private void UpdateMainColor()
        {
            // Both the thumbnail and the background are set to the main color, which at present is
            // opaque white.
            SetCharacterTextureColor(GetMainColor());
            SetBackgroundTextureColor(GetMainColor());
        }

        private Color GetMainColor()
        {
            return GetDefaultColor();
        }

        private Color GetDefaultColor()
        {
            return new Color32(0xff, 0xff, 0xff, 0xff);
        }

        private void SetCharacterTextureColor(Color color)
        {
            TweenColor.Begin(characterTexture.gameObject, 0f, color);
        }

        private void SetBackgroundTextureColor(Color color)
        {
            TweenColor.Begin(backgroundSprite.gameObject, 0f, color);
        }

        /// <summary>
        /// Returns the same sprite name whether or not an attribute is given.
        /// </summary>
        private string GetBackgroundSpriteName(uint? attributeID)
        {
            if (attributeID == null)
            {
                return "CharacterBackgroundS";
            }


            return "CharacterBackgroundS";
        }

        /// <summary>
        /// ステータス画面・階層パーティ編成画面など属性表示ありのキャラクターに使用される枠
        /// </summary>
        private string GetFrameSpriteName(uint? attributeID)
        {
            // Without an attribute the simpler frame is used, matching the empty attribute mark
            // shown in that case.
            if (attributeID == null)
            {
                return "CharacterFrameSimpleS";
            }

            return "CharacterFrameS";
        }

        private string GetAttributeMarkSpriteName(uint attributeID)
        {
            // IDs 2 to 7 map straight to a sprite name, for example 5 gives "AttributeMark5". Any
            // other ID, such as 0 or 9, gives "AttributeMark2".
            if (2 <= attributeID && attributeID <= 7) // Start AttributeIndex
            {
                return String.Format("AttributeMark{0}", attributeID);
            }
            else
            {
                // 属性無しになった時にDeckControlScene_PlayerTablet.prefabのようにバグるのを回避するため、attributeMarkSpriteにあるダミーを使用する
                return String.Format("AttributeMark{0}", 2);
            }
        }

        private string GetClanMarkSpriteName(uint belongingTo)
        {
            // Formats the number as the sprite name, for example 12 gives "12".
            return String.Format("{0}", belongingTo);
        }

        private void UpdateGrayOutTarget()
        {
            // Cleared first so repeated initialization does not add duplicate targets.
            grayOutTargets.Clear();

            grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = () => GetMainColor(),
                Target = characterTexture.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
            grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = () => GetMainColor(),
                Target = backgroundSprite.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
            grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = () => GetDefaultColor(),
                Target = attributeMarkSprite.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });

            // Only visible stars are added. Override gray is opaque, so graying a hidden star
            // would make it appear.
            for (byte i = 0; i < Rarity.MaxRarity; ++i)
            {
                if (Character != null && i < Character.Rarity)
                {
                    // The for loop shares a single variable i across all iterations, so each
                    // lambda captures its own copy; without it every star would restore with the
                    // color for index MaxRarity.
                    var chI = i;
                    var star = rarityStarGrid.transform.GetChild(i);
                    grayOutTargets.Add(new GrayOutTarget()
                    {
                        DefaultColorFunc = () => GetRarityStarColorOf(chI),
                        Target = star.gameObject,
                        Mode = GrayOutTarget.GrayOutMode.Override                        
                    });
                }
            }
        }
    }
}
