/*
 * Builds and updates a character icon. Initialize looks up child widgets by name, loads the star
 * prefab and the clan mark atlas once, and then fills the thumbnail, a two-entry switching mark
 * and the rarity stars. It then collects the widgets used for dimming. A null view model gives an
 * empty icon: no thumbnail, blank marks and fully transparent stars. Dim and Undim tween the
 * collected widgets' colours. ResumeAnimation restarts the switching mark and, at the end of the
 * frame, copies the timing of another icon's mark so that the marks switch together. Initialize
 * can be called again on the same object: lookups, the mark list and the created stars are kept,
 * and only their contents change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>キャラクタアイコン</summary>
    public class CharacterIconController : GameBehaviour
    {
        /// <summary>属性マークのアトラス</summary>
        [SerializeField]
        private UIAtlas attributeMarkAtlas;
        
        /// <summary>レア度を示すプレハブ</summary>
        private GameObject rarityStarPrefab;

        /// <summary>背景スプライト</summary>
        private UISprite backgroundSprite;
        
        /// <summary>キャラクタスプライト</summary>
        private UI2DSprite characterSprite;

        /// <summary>レア度を示すグリッド</summary>
        private GameObject rarityStarGrid;

        /// <summary>色変更をするウィジット一覧</summary>
        private List<UIWidget> colorChangeTargetWidgets;

        /// <summary>リソースキャッシュ</summary>
        private IResourceCache resourceCache;

        /// <summary>切り替えマークSprite</summary>
        private IList<SwitchingSprite> switchingMark;


        /// <summary>クランマークのアトラス（キャッシュ)</summary>
        private UIAtlas clanMarkAtlas;

        /// <summary>アニメーション再生の同期をする切り替えマークSprite </summary>
        private UISwitchingSprite syncSourceSwitchingMarkSprite;

        /// <summary>キャラクタ</summary>
        private ICharacterIconViewModel character;

        /// <summary>切り替えマークSprite</summary>
        public UISwitchingSprite SwitchingMarkSprite { get; private set; }

        /// <summary>初期化する</summary>
        /// <param name="character">表示するキャラクタ情報。</param>
        /// <param name="syncSourceSwitchingMark">アニメーション再生の同期をする切り替えマークSprite</param>
        /// <param name="resourceCache">読み込み先のリソースキャッシュ</param>
        public void Initialize(
            ICharacterIconViewModel character, UISwitchingSprite syncSourceSwitchingMark, IResourceCache resourceCache)
        {
            // These are stored first because every helper called below reads them.
            this.resourceCache = resourceCache;
            this.character = character;
            this.syncSourceSwitchingMarkSprite = syncSourceSwitchingMark;

            // Each lookup happens only while its field is null, so a repeated Initialize reuses
            // the found children and the loaded prefab.
            if (this.rarityStarPrefab == null)
            {
                this.rarityStarPrefab = Resources.Load("Prefabs/WarField/RarityStar") as GameObject;
            }
            if (this.backgroundSprite == null)
            {
                this.backgroundSprite = this.transform.FindChild("BackgroundSprite").GetComponent<UISprite>();
            }
            if (this.characterSprite == null)
            {
                this.characterSprite = this.transform.FindChild("CharacterSprite").GetComponent<UI2DSprite>();
            }
            if (this.SwitchingMarkSprite == null)
            {
                this.SwitchingMarkSprite = this.transform.FindChild("SwitchingMarkSprite").GetComponent<UISwitchingSprite>();
            }
            if (this.rarityStarGrid == null)
            {
                this.rarityStarGrid = this.transform.FindChild("RarityStarGrid").gameObject;
            }
            // The atlas must be loaded before InitializeSwitchingMark, which places clanMarkAtlas
            // into the mark list the first time it runs.
            if (this.clanMarkAtlas == null)
            {
                // リソースをロードする。
                GameObject commonResource = this.resourceCache.GetResource<GameObject>(
                        Path.Character.ClanMarkPrefab());

                this.clanMarkAtlas = commonResource.GetComponent<UIAtlas>();
            }

            // The order matters: the star depth is taken from characterSprite, and
            // GetColorChangeTargetWidgets needs the stars that SetRarityStar creates.
            this.SetCharacterSprite();
            this.InitializeSwitchingMark();
            this.SetRarityStar();

            this.colorChangeTargetWidgets = this.GetColorChangeTargetWidgets();
        }

        /// <summary>キャラクタスプライトを暗めにする。</summary>
        public void Dim()
        {
            // Each collected widget is tweened over 0.05 seconds to grey 140/255, about 55 percent
            // brightness, at full alpha.
            foreach (UIWidget widget in this.colorChangeTargetWidgets)
            {
                Color targetColor = new Color32(140, 140, 140, 255);
                TweenColor.Begin(widget.gameObject, 0.05f, targetColor);
            }
        }

        /// <summary>キャラクタスプライトを元の色に戻す。</summary>
        public void Undim()
        {
            foreach (UIWidget widget in this.colorChangeTargetWidgets)
            {
                // Undim tweens to full-alpha white, which is why GetColorChangeTargetWidgets
                // includes only the visible stars.
                TweenColor.Begin(widget.gameObject, 0.05f, Color.white);
            }
        }

        /// <summary>アニメーション再生を中止する。</summary>
        public void SuspendAnimation()
        {
            this.SwitchingMarkSprite.Stopped = true;
        }

        /// <summary>アニメーション再生を再開する。</summary>
        public void ResumeAnimation()
        {
            // After the mark is restarted, its timing is realigned with the sync source;
            // SuspendAnimation does no such realignment.
            this.SwitchingMarkSprite.Stopped = false;

            // 同期元の切り替えマークとタイミングの同期を行う。
            this.SyncMarkSpriteTiming();
        }


        /// <summary>タイミングの同期を行う。</summary>
        private void SyncMarkSpriteTiming()
        {
            // Nothing is synced when there is no source or when this icon's own mark is the
            // source.
            if (this.syncSourceSwitchingMarkSprite != null &&
                this.syncSourceSwitchingMarkSprite != this.SwitchingMarkSprite)
            {
                StartCoroutine(this.GetMarkSpriteSynchronizer());
            }
        }

        /// <summary>アニメーション再生の同期をとるコルーチンを取得する</summary>
        /// <returns>アニメーション再生の同期をとるコルーチン</returns>
        private IEnumerator GetMarkSpriteSynchronizer()
        {
            // The timing is copied only after the current frame has finished rendering.
            yield return new WaitForEndOfFrame();

            this.SwitchingMarkSprite.SetTimingInfo(this.syncSourceSwitchingMarkSprite.GetTimingInfo());
        }

        /// <summary>クランマークアトラスをロードする</summary>
        private void LoadClanMarkAtlas()
        {
            if (this.clanMarkAtlas == null)
            {
                // リソースをロードする。
                GameObject commonResource = this.resourceCache.GetResource<GameObject>(
                        Path.Character.ClanMarkPrefab());
                
                this.clanMarkAtlas = commonResource.GetComponent<UIAtlas>();
            }
        }

        /// <summary>属性情報、及びクランマークの初期化をおこなう。</summary>
        private void InitializeSwitchingMark()
        {
            // The list is built only once: entry 0 holds the attribute mark and entry 1 the clan
            // mark, with the atlases captured at that moment. Later calls change only the sprite
            // names.
            if (this.switchingMark == null)
            {
                this.switchingMark = new List<SwitchingSprite>();

                this.switchingMark.Add(new SwitchingSprite { Atlas = this.attributeMarkAtlas, SpriteName = string.Empty });
                this.switchingMark.Add(new SwitchingSprite { Atlas = this.clanMarkAtlas, SpriteName = string.Empty });

                this.SwitchingMarkSprite.Sprites = this.switchingMark;
            }

            if (this.character == null)
            {
                // 非表示にする。
                this.switchingMark[0].SpriteName = string.Empty;
                this.switchingMark[1].SpriteName = string.Empty;
            }
            else
            {
                // NullCharacter 以外。

                this.switchingMark[0].SpriteName = this.GetAttributeMarkSpriteName(this.character.AttributeID);
                // For example, AttributeID 3 gives "AttributeMark3", and BelongingTo 2 gives the
                // clan sprite "2".
                this.switchingMark[1].SpriteName = this.GetClanMarkSpriteName(this.character.BelongingTo);
            }
        }

        /// <summary>キャラクタIDに合わせて、キャラスプライトを設定する。</summary>
        private void SetCharacterSprite()
        {
            if (this.character != null)
            {
                // NullCharacter 以外の場合は表示する。

                CharacterSpriteHelper characterSpriteHelper =
                    new CharacterSpriteHelper(this.resourceCache);
                // The thumbnail is loaded by CharacterID through the same resource cache passed to
                // Initialize.
                characterSpriteHelper.LoadThumbnail(this.characterSprite, this.character.CharacterID);
            }
            else
            {
                // NullCharacter の場合は非表示にする。
                this.characterSprite.mainTexture = null;
            }
        }

        /// <summary>レア度のセットをする</summary>
        private void SetRarityStar()
        {
            // The stars are created only while the grid is empty. MaxRarity stars are placed
            // RarityStarInterval apart along x, one depth above the character sprite so they draw
            // in front of it.
            if (this.rarityStarGrid.transform.childCount == 0)
            {
                int interval = 0;
                int depth = this.characterSprite.depth + 1;

                // 星を並べる。
                for (byte i = 0; i < Rarity.MaxRarity; ++i)
                {
                    GameObject star = NGUITools.AddChild(this.rarityStarGrid, this.rarityStarPrefab);
                    UIWidget uiWidget = star.GetComponent<UIWidget>();
                    uiWidget.depth = depth;
                    star.transform.localPosition = new Vector3(interval, 0f, 0f);

                    interval += Rarity.RarityStarInterval;
                }
            }

            // レア度の色を指定する

            for (byte i = 0; i < Rarity.MaxRarity; i++)
            {
                Transform rarityStarTransform = this.rarityStarGrid.transform.GetChild(i);
                // A zero-length tween applies the colour at once. For example, with Rarity 3,
                // stars 0 to 2 are opaque and the rest have alpha 0.
                TweenColor.Begin(rarityStarTransform.gameObject, 0f, this.GetRarityStarColorOf(i));
            }
        }

        /// <summary>レア度の色を指定する</summary>
        /// <param name="index">配列添え字</param>
        /// <returns>レア度の星Color</returns>
        private Color GetRarityStarColorOf(int index)
        {
            // A null character makes every star transparent.
            return this.character == null ?
                new Color32(255, 255, 255, 0) :
                index < this.character.Rarity ?
                    new Color32(255, 255, 255, 255) :
                    new Color32(255, 255, 255, 0);
        }

        /// <summary>属性番号からスプライト名を取得する。</summary>
        /// <param name="attributeID">属性</param>
        private string GetAttributeMarkSpriteName(uint attributeID)
        {
            return string.Format("AttributeMark{0}", attributeID);
        }

        /// <summary>クランマークのスプライト名を取得する。</summary>
        /// <param name="belongingTo">陣営</param>
        private string GetClanMarkSpriteName(uint belongingTo)
        {
            return string.Format("{0}", belongingTo);
        }

        /// <summary>色変更の対象であるウィジットのリストを取得する。</summary>
        /// <returns>ウィジットのリスト</returns>
        private List<UIWidget> GetColorChangeTargetWidgets()
        {
            // Only the stars below the character's rarity are added, because tweening a hidden
            // star to white or grey at full alpha would make it visible.
            List<UIWidget> widgets = new List<UIWidget>
            {
                this.characterSprite.GetComponent<UIWidget>(),
                this.backgroundSprite.GetComponent<UIWidget>(),
                this.SwitchingMarkSprite.GetComponent<UIWidget>()
            };

            for (byte i = 0; i < Rarity.MaxRarity; ++i)
            {
                if (this.character != null &&
                    i < this.character.Rarity)
                {
                    byte index = i;

                    Transform rarityStarTransform = this.rarityStarGrid.transform.GetChild(index);
                    widgets.Add(rarityStarTransform.GetComponent<UIWidget>());
                }
            }

            return widgets;
        }

        /// <summary>キャラアイコン情報</summary>
        public interface ICharacterIconViewModel
        {
            /// <summary>キャラクタ番号</summary>
            uint CharacterID { get; }

            /// <summary>属性番号</summary>
            uint AttributeID { get; }

            /// <summary>陣営番号</summary>
            uint BelongingTo { get; }

            /// <summary>レア度</summary>
            uint Rarity { get; }
        }
    }
}
