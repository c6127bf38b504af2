/*
 * Drives one character cell in a list. GetInitializer takes a resource cache and a CharacterModel,
 * then sets up the background, the thumbnail material, the rarity stars and the gray-out target
 * list, in that order. Input callbacks are re-raised as events that carry this controller. Visual
 * changes (gray-out, enlarge, bounce, blink) are all NGUI tweens on the widgets and on the list of
 * GrayOutTarget entries that the initializer builds.
 */
using System;
using Landetix.GameComponent;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 

namespace Landetix.GameComponent.Character.Controller
{
    public class ListSimpleCharacterController : GameBehaviour
    {
        /// <summary>
        /// Every event starts with an empty delegate, so the handlers can raise it without a null
        /// check even when nothing has subscribed.
        /// </summary>
        public event Action Initialized = delegate {};

        public event Action<CharacterModel> CharacterSet = delegate { }; 

        public event Action<ListSimpleCharacterController, Boolean> Press = delegate {};

        public event Action<ListSimpleCharacterController> Tapped = delegate {};

        public event Action<ListSimpleCharacterController> LongTapped = delegate {};

        public event Action<ListSimpleCharacterController> BeginSwipe = delegate {};

        public event Action<ListSimpleCharacterController, Vector2> Dragging = delegate {};

        [SerializeField]
        private UISprite backgroundSprite;

        [SerializeField]
        private UITexture characterTexture;

        [SerializeField]
        private GameObject rarityStarGrid;

        [SerializeField]
        private GameObject rarityStarPrefab;

        [SerializeField]
        private Shader transparentColoredWithMaskShader;

        private IResourceCache resourceCache;

        private CharacterModel character;
        public CharacterModel Character
        {
            get { return this.character; }
            private set
            {
                // The casts force a reference comparison and bypass any == overload on
                // CharacterModel. CharacterSet fires only when a different instance is assigned,
                // and assigning the same one again raises nothing.
                if ((object)this.character != (object)value)
                {
                    this.character = value;
                    this.CharacterSet(value);
                }
            }
        }

        public Vector3 WorldCharacterCenter
        { get { return this.characterTexture.worldCenter; } }

        private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

        /// <summary>
        /// The iterator body runs only when the caller enumerates it, and it all completes on the
        /// first MoveNext. UpdateGrayOutTarget must run after UpdateRarityStar because it fetches
        /// star children by index, and those children exist only once the stars have been created.
        /// </summary>
        public IEnumerator GetInitializer (IResourceCache resourceCache, CharacterModel character)
        {
            this.resourceCache = resourceCache;
            this.Character = character;

            this.UpdateBackgroundSprite();
            this.UpdateCharacterSprite();
            this.UpdateRarityStar();
            this.UpdateGrayOutTarget();

            this.Initialized();

            yield break;
        }

        private void OnDestroy ()
        {}

        public void OnTap ()
        {
            this.Tapped(this);
        }

        public void OnLongTap ()
        {
            this.LongTapped(this);
        }

        public void OnBeginSwipe ()
        {
            this.BeginSwipe(this);
        }

        public void OnDragging(Vector2 delta)
        {
            this.Dragging(this, delta);
        }

        public void OnPress(Boolean isDown)
        {
            this.Press(this, isDown);
        }

        // すべての Gray Outを行う Target に透明度を適用させる
        public void SetGrayOut(Boolean isGrayOut)
        {
            // Blend subtracts 115/255 (about 0.451) from each RGB channel and keeps alpha, so a
            // white widget goes from 1.0 to about 0.549. Override sets an opaque 140/255 gray,
            // which is about the same 0.549. Targets that have been destroyed are skipped.
            if (isGrayOut)
            {
                foreach (var grayOutTarget in this.grayOutTargets)
                {
                    if (grayOutTarget.Target == null)
                    { continue; }
                    var target = grayOutTarget.Target.gameObject.GetComponent<UIWidget>();
                    Color color;
                    if (grayOutTarget.Mode == GrayOutTarget.GrayOutMode.Blend)
                    {
                        color = target.color;
                        color.r -= 115.0f / 255.0f;
                        color.g -= 115.0f / 255.0f;
                        color.b -= 115.0f / 255.0f;
                    }
                    else if (grayOutTarget.Mode == GrayOutTarget.GrayOutMode.Override)
                    {
                        color = new Color32(140, 140, 140, 255);
                    }
                    else
                    { throw new Exception("Invalid mode!"); }
                    TweenColor.Begin(grayOutTarget.Target, 0.05f, color);
                }
            }
            else
            {
                // Clearing the gray-out tweens each target back to the colour from its
                // DefaultColorFunc, rather than to any stored previous colour.
                foreach (var grayOutTarget in this.grayOutTargets)
                {
                    if (grayOutTarget.Target == null)
                    { continue; }
                    TweenColor.Begin(grayOutTarget.Target, 0.05f, grayOutTarget.DefaultColorFunc());
                }
            }
        }

        public void SetEnlarged(Boolean isEnlarged)
        {
            // 通常スケールは Prefab で 0.9 倍として作成されている
            if (isEnlarged)
            { TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1.0f)); }
            else
            { TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.0f, 1.0f, 1.0f)); }
        }

        public void Bounce ()
        {
            // The curve rises from 0 to 1 and back to 0, so the scale reaches 1.05 halfway through
            // the 0.1 s tween and ends back where it started.
            var tween = TweenScale.Begin(this.gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1.0f));
            tween.animationCurve = new AnimationCurve(
                new Keyframe(0.0f, 0.0f), new Keyframe(0.5f, 1.0f), new Keyframe(1.0f, 0.0f)
            );
        }

        public void Blink(Action callback = null)
        {
            // Only the first non-null target's tween gets the finish callback, so the callback
            // runs at most once. The called flag also guards against a repeated finish. If every
            // target is null, the callback never runs.
            var firstEventSet = false;

            var called = false;
            var callbackFunc = (EventDelegate.Callback) delegate
            {
                if (callback != null && !called)
                {
                    callback();
                    called = true;
                }
            };

            // 周縁部などにも効くようにするためにすべてのコントロールを対象に
            foreach (var grayOutTarget in this.grayOutTargets)
            {
                if (grayOutTarget.Target == null)
                { continue; }
                var tween = TweenColor.Begin(
                    grayOutTarget.Target, 0.4f, new Color32(140, 140, 140, 200)
                );
                // The curve peaks at 0.25 and 0.75, so each target flashes toward the translucent
                // gray twice over the 0.4 s and finishes at its starting colour.
                tween.animationCurve = new AnimationCurve(
                    new Keyframe(0.0f, 0.0f),
                    new Keyframe(0.25f, 1.0f), new Keyframe(0.5f, 0.0f),
                    new Keyframe(0.75f, 1.0f), new Keyframe(1.0f, 0.0f)
                );
                if (!firstEventSet)
                {
                    tween.SetOnFinished(callbackFunc);
                    firstEventSet = true;
                }
            }
        }

        // update background sprite
        private void UpdateBackgroundSprite()
        {
            // スプライトを変更すると material が勝手に変更される模様
            if (this.Character == null)
            { this.backgroundSprite.spriteName = this.GetBackgroundSpriteName(null); }
            else
            { this.backgroundSprite.spriteName = this.GetBackgroundSpriteName(this.Character.AttributeID); }
        }

        // update character sprite
        private void UpdateCharacterSprite()
        {
            // The previous material is destroyed before new textures are requested, so each call
            // leaves at most one material built by this controller.
            var defaultMaterial = this.characterTexture.material;

            if (defaultMaterial != null)
            {
                // remove default material
                Destroy(defaultMaterial);
            }

            if (this.Character != null)
            {
                Texture2D baseTex = null;
                Texture2D maskTex = null;

                var characterID = this.Character.CharacterID;
                // The two loads can complete in either order: type 0 is the base texture and type
                // 1 is the mask. The material is built only once both have arrived and Character
                // still has the same CharacterID. A result that arrives after the character has
                // changed is therefore dropped.
                var textureLoaded = (Action<Texture2D, int>) ((texture, type) =>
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

                    if (baseTex != null && maskTex != null && this.Character != null && this.Character.CharacterID == characterID)
                    {
                        var material = new Material(this.transparentColoredWithMaskShader);

                        this.characterTexture.mainTexture = baseTex;
                        material.SetTexture("_BaseTex", baseTex);
                        material.SetTexture("_MaskTex", maskTex);

                        this.characterTexture.material = material;
                    }
                });

                this.resourceCache.GetResourceAsync<Texture2D>(
                    Path.Character.Thumbnail(this.Character.CharacterID), texture => textureLoaded(texture, 0)
                );
                this.resourceCache.GetResourceAsync<Texture2D>(
                    Path.Character.ThumbnailMask(this.Character.CharacterID), texture => textureLoaded(texture, 1)
                );
            }
            else
            { this.characterTexture.mainTexture = null; }
        }

        private void UpdateRarityStar()
        {
            // 毎回 new にすると遅いため
            if (this.rarityStarGrid.transform.childCount == 0)
            {
                var x = 0;
                // One depth above the character texture makes the stars draw over the thumbnail.
                // Each star sits Rarity.RarityStarInterval further along x, starting at 0.
                var depth = characterTexture.depth + 1;
                for (byte i = 0; i < Rarity.MaxRarity; ++i)
                {
                    var star = NGUITools.AddChild(this.rarityStarGrid, this.rarityStarPrefab);
                    var widget = star.GetComponent<UIWidget>();
                    widget.depth = depth;
                    star.transform.localPosition = new Vector3(x, 0.0f, 0.0f);
                    x += Rarity.RarityStarInterval;
                }
            }

            for (byte i = 0; i < Rarity.MaxRarity; ++i)
            {
                var star = this.rarityStarGrid.transform.GetChild(i);
                // A zero-duration tween applies the colour at once. For example, with Rarity 3,
                // stars 0, 1 and 2 become opaque white and the rest get alpha 0.
                TweenColor.Begin(star.gameObject, 0.0f, this.GetRarityStarColorOf(i));
            }
        }

        private Color GetRarityStarColorOf (int index)
        {
            // With no character, every star is fully transparent.
            if (this.Character == null)
            { return new Color32(255, 255, 255, 0); }
            else
            {
                if (index < this.Character.Rarity)
                { return new Color32(255, 255, 255, 255); }
                else
                { return new Color32(255, 255, 255, 0); }
            }
        }

        private void UpdateMainColor()
        {
            this.SetCharacterTextureColor(this.GetMainColor());
            this.SetBackgroundTextureColor(this.GetMainColor());
        }

        /// <summary>
        /// Every target's restore colour is opaque white, because GetMainColor just returns
        /// GetDefaultColor.
        /// </summary>
        private Color GetMainColor ()
        { return this.GetDefaultColor(); }

        private Color GetDefaultColor()
        { return new Color32(255, 255, 255, 255); }

        private void SetCharacterTextureColor(Color color)
        { TweenColor.Begin(this.characterTexture.gameObject, 0.0f, color); }

        private void SetBackgroundTextureColor(Color color)
        { TweenColor.Begin(this.backgroundSprite.gameObject, 0.0f, color); }

        private string GetBackgroundSpriteName(uint? attributeID)
        {
            // The same sprite name is returned for every attribute, null included.
            return "CharacterBackgroundS";
        }

        private string GetClanMarkSpriteName(UInt32 belongingTo)
        {
            // The sprite name is the number's decimal text, so 12 gives "12".
            return belongingTo.ToString();
        }

        // Gray Out が可能なオブジェクトを探して登録する
        // このメソッドは Init 後に一度だけ呼ばれる
        private void UpdateGrayOutTarget ()
        {
            // Clearing first keeps repeated initialisation from adding the same targets twice.
            this.grayOutTargets.Clear();

            this.grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = this.GetMainColor,
                Target = this.characterTexture.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override,
            });
            this.grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = this.GetMainColor,
                Target = this.backgroundSprite.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override,
            });

            for (byte i = 0; i < Rarity.MaxRarity; ++i)
            {
                // The copy gives each lambda its own index. Capturing the loop variable i itself
                // would make every closure see the value it has after the loop ends.
                byte index = i;
                // Only lit stars are registered. Override applies an opaque colour, so graying an
                // unlit, transparent star would make it visible.
                if (this.Character != null && i < this.Character.Rarity)
                {
                    var star = this.rarityStarGrid.transform.GetChild(index);

                    // ブレンドで下げるか透過させて下げると変にかぶるので GrayOut には使わない
                    this.grayOutTargets.Add(new GrayOutTarget()
                    {
                        DefaultColorFunc = () => this.GetRarityStarColorOf(index),
                        Target = star.gameObject,
                        Mode = GrayOutTarget.GrayOutMode.Override
                    });
                }
            }
        }

        /// <summary>
        /// GrayOutTarget pairs a GameObject with the way SetGrayOut and Blink recolour it (its
        /// GrayOutMode) and with the function that gives the colour to restore.
        /// </summary>
        public class GrayOutTarget
        {
            public Func<Color> DefaultColorFunc { get; set; }
            public GameObject Target { get; set; }
            public GrayOutMode Mode { get; set; }
            public enum GrayOutMode
            {
                Override, // set color to specified color
                Blend, // reduce color
            }
        }
    }
}
