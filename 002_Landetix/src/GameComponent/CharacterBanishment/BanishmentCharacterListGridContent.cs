/*
 * Represents one UserCharacterModel as a cell in a scrollable character grid. The sort and display
 * properties read straight from the model. When the grid binds a GameObject, Initialize finds
 * three controllers on it, forwards the user-character controller's input events as this content's
 * own events, runs both initializers to completion and pushes the cached flags into the
 * controllers. BeforeDetach removes the handlers and drops the controller references. From then
 * until the next Initialize, the flag setters, SetDetailLabelTarget and UpdateView only update
 * fields or do nothing. That lets state set while unbound be applied at the next bind.
 */
using System;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment
{
    /// <summary>
    /// キャラ入れ替えダイアログのグリッドコンテンツ
    /// </summary>
    public class BanishmentCharacterListGridContent : CharacterScrollableGridContent<UserCharacterModel>
    {
        /// <summary>リソースキャッシュ</summary>
        private IResourceCache resourceCache;

        /// <summary>リストにキャラクターの表示をするキャラクターのユーザーコントローラー</summary>
        private ListUserCharacterController listUserCharacterController;

        /// <summary>リストにキャラクターの表示を詳細化するキャラクターのユーザーコントローラー</summary>
        private ListDetailedUserCharacterController listDetailedUserCharacterController;

        /// <summary>キャラクターのコントローラー</summary>
        private ListBanishmentTargetCharacterController listBanishmentTargetCharacterController;

        /// <summary>詳細ラベルの切り替えタイミングの取得関数</summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;

        /// <summary>バッジスプライトの切り替えタイミングの取得関数</summary>
        private Func<SwitchingTimingInfo> badgeSpriteTimer;

        /// <summary>タイムライン</summary>
        private TimeLine timeLine;

        /// <summary>管理対象</summary>
        private bool isOrganized;

        /// <summary>お気に入り設定対象</summary>
        private bool isFavorite;

        /// <summary>選択番号</summary>
        private int? selectedIndex;

        /// <summary>
        /// 押下のイベント
        /// </summary>
        public event Action<BanishmentCharacterListGridContent, bool> Press = delegate
        {
        };

        /// <summary>
        /// タップのイベント
        /// </summary>
        public event Action<BanishmentCharacterListGridContent> Tapped = delegate
        {
        };

        /// <summary>
        /// 長押しのイベント
        /// </summary>
        public event Action<BanishmentCharacterListGridContent> LongTapped = delegate
        {
        };

        /// <summary>
        /// 指弾きのイベント
        /// </summary>
        public event Action<BanishmentCharacterListGridContent> BeginSwipe = delegate
        {
        };

        /// <summary>
        /// ドラッグ中のイベント
        /// </summary>
        public event Action<BanishmentCharacterListGridContent, Vector2> Dragging = delegate
        {
        };

        /// <summary>詳細ラベルに表示する情報</summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="resourceCache">リソースのキャッシュ</param>
        /// <param name="userCharacter">ユーザーのキャラクター</param>
        /// <param name="isOrganized">管理対象かどうか</param>
        /// <param name="isFavorite">お気に入り設定かどうか</param>
        /// <param name="timeLine">タイムライン</param>
        /// <param name="detailLabelTimer">詳細ラベルの切り替えタイミング方法</param>
        /// <param name="badgeSpriteTimer">バッジスプライトの切り替えタイミング方法</param>
        public BanishmentCharacterListGridContent(IResourceCache resourceCache, UserCharacterModel userCharacter, bool isOrganized, bool isFavorite, TimeLine timeLine, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer)
        {
            this.resourceCache = resourceCache;
            // No controller is bound during construction, so these setters only store the fields.
            this.IsOrganized = isOrganized;
            this.IsFavorite = isFavorite;

            // Character is the base-class member that all the overridden properties below read
            // from.
            this.Character = userCharacter;
            this.timeLine = timeLine;
            this.detailLabelTimer = detailLabelTimer;
            this.badgeSpriteTimer = badgeSpriteTimer;
        }

        /// <summary>管理対象かどうか</summary>
        public bool IsOrganized
        {
            get
            {
                return this.isOrganized;
            }

            set
            {
                // The field is always updated, so a value set while unbound is applied at the next
                // Initialize.
                this.isOrganized = value;

                // Only the banishment-target controller follows later changes.
                // listUserCharacterController.IsOrganizedInDeck keeps the value it was given in
                // Initialize.
                if (this.listBanishmentTargetCharacterController != null)
                {
                    this.listBanishmentTargetCharacterController.IsOrganized = value;
                }
            }
        }

        /// <summary>お気に入り設定かどうか</summary>
        public bool IsFavorite
        {
            get
            {
                return this.isFavorite;
            }

            set
            {
                // As with IsOrganized, a later change reaches only the banishment-target
                // controller. listUserCharacterController.IsFavorite stays as set in Initialize.
                this.isFavorite = value;

                if (this.listBanishmentTargetCharacterController != null)
                {
                    this.listBanishmentTargetCharacterController.IsFavorite = value;
                }
            }
        }

        /// <summary>選択番号</summary>
        public int? SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                // Null stays null when forwarded. The controller receives the same nullable value.
                this.selectedIndex = value;
                if (this.listBanishmentTargetCharacterController != null)
                {
                    this.listBanishmentTargetCharacterController.SelectedIndex = value;
                }
            }
        }

        /// <summary>キャラクターの番号</summary>
        public override uint CharacterID
        {
            get
            {
                return this.Character.CharacterID;
            }
        }

        /// <summary>ユニットID</summary>
        public override byte? UnitID
        {
            get
            {
                // Always returns null, whatever has been assigned.
                return default(byte?);
            }

            // Assigned values are thrown away, so UnitID keeps reading null.
            set
            {
            }
        }

        /// <summary>作成日時</summary>
        public override long Date
        {
            get
            {
                // Date is the model's CreatedAt value.
                return this.Character.CreatedAt;
            }
        }

        /// <summary>レアリティ</summary>
        public override uint Rarity
        {
            get
            {
                return this.Character.Rarity;
            }
        }

        /// <summary>体力</summary>
        public override uint Life
        {
            get
            {
                return this.Character.Life;
            }
        }

        /// <summary>防御力</summary>
        public override uint Defense
        {
            get
            {
                return this.Character.Defense;
            }
        }

        /// <summary>コスト</summary>
        public override uint Cost
        {
            get
            {
                return this.Character.Cost;
            }
        }

        /// <summary>クランの名前</summary>
        public override string ClanName
        {
            get
            {
                return this.Character.ClanName;
            }
        }

        /// <summary>キャラクターのレベル</summary>
        public override uint CharacterLevel
        {
            get
            {
                return this.Character.CharacterLevel;
            }
        }

        /// <summary>属性ID</summary>
        public override uint AttributeID
        {
            get
            {
                return this.Character.AttributeID;
            }
        }

        /// <summary>攻撃力</summary>
        public override uint Attack
        {
            get
            {
                return this.Character.Attack;
            }
        }

        /// <summary>知力</summary>
        public override uint Wisdom
        {
            get
            {
                return this.Character.Wisdom;
            }
        }

        /// <summary>カナ</summary>
        public override string Kana
        {
            get
            {
                return this.Character.Kana;
            }
        }

        /// <summary>幸運</summary>
        public override uint Luck
        {
            get
            {
                return this.Character.Luck;
            }
        }

        /// <summary>キャラクタータイプのID</summary>
        public override uint CharacterTypeID
        {
            get
            {
                // The current character type ID of the model.
                return this.Character.CurrentCharacterTypeID;
            }
        }

        /// <summary>保護キャラクターかどうか</summary>
        public override bool IsProtected
        {
            get
            {
                return this.Character.IsProtected;
            }
        }

        /// <summary>強化の成熟度</summary>
        public override uint EnhancementMaturity
        {
            get
            {
                return this.Character.EnhancementMaturity;
            }
        }

        /// <summary>
        /// コンテンツの初期化
        /// </summary>
        /// <param name="gameObject">初期化するゲームオブジェクト</param>
        public override void Initialize(GameObject gameObject)
        {
            // All three controllers must be on the bound GameObject, because each one is used
            // below without a null check.
            this.listUserCharacterController = gameObject.GetComponent<ListUserCharacterController>();
            this.listDetailedUserCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();
            this.listBanishmentTargetCharacterController = gameObject.GetComponent<ListBanishmentTargetCharacterController>();

            // These subscriptions must be removed in BeforeDetach. Calling Initialize twice
            // without detaching in between would add every handler twice and raise each event
            // twice.
            this.listUserCharacterController.Press += this.ContentPress;
            this.listUserCharacterController.Tapped += this.ContentTapped;
            this.listUserCharacterController.LongTapped += this.ContentLongTapped;
            this.listUserCharacterController.BeginSwipe += this.ContentBeginSwipe;
            this.listUserCharacterController.Dragging += this.ContentDragging;

            // The empty MoveNext loop runs the whole initializer in this frame. Any yield inside
            // it continues at once instead of waiting a frame.
            var iter = this.listUserCharacterController.GetInitializer(this.resourceCache, this.Character, this.timeLine, this.badgeSpriteTimer);
            while (iter.MoveNext())
            {
            }

            // Null is passed as the first argument, and only the detail label timer is given.
            var iter2 = this.listDetailedUserCharacterController.GetInitializer(null, this.detailLabelTimer);
            while (iter2.MoveNext())
            {
            }

            // The cached values reach the controllers here, after both initializers have run.
            this.listBanishmentTargetCharacterController.SelectedIndex = this.SelectedIndex;
            this.listBanishmentTargetCharacterController.IsOrganized = this.IsOrganized;
            this.listBanishmentTargetCharacterController.IsFavorite = this.IsFavorite;
            // The organized flag goes to the list controller under a different property name,
            // IsOrganizedInDeck.
            this.listUserCharacterController.IsOrganizedInDeck = this.IsOrganized;
            this.listUserCharacterController.IsFavorite = this.IsFavorite;

            // The controller is now bound, so this also passes the stored label target on and
            // resyncs the label timing.
            this.SetDetailLabelTarget(this.detailLabelTarget);
        }

        /// <summary>
        /// 配下のゲームオブジェクトを外す直前処理
        /// </summary>
        /// <param name="gameObject">処理対象のゲームオブジェクト</param>
        public override void BeforeDetach(GameObject gameObject)
        {
            // These must match the subscriptions in Initialize exactly, or the old GameObject's
            // controller keeps raising events through this content.
            this.listUserCharacterController.Press -= this.ContentPress;
            this.listUserCharacterController.Tapped -= this.ContentTapped;
            this.listUserCharacterController.LongTapped -= this.ContentLongTapped;
            this.listUserCharacterController.BeginSwipe -= this.ContentBeginSwipe;
            this.listUserCharacterController.Dragging -= this.ContentDragging;

            // With the references cleared, the null checks in the setters and helper methods turn
            // them into field-only updates or no-ops.
            this.listUserCharacterController = null;
            this.listDetailedUserCharacterController = null;
            this.listBanishmentTargetCharacterController = null;
        }

        /// <summary>
        /// コンテンツの押下イベント
        /// </summary>
        /// <param name="ListUserCharacterController">キャラクターの一覧のコントローラ</param>
        /// <param name="isPressed">押下かどうか</param>
        public void ContentPress(ListUserCharacterController ListUserCharacterController, bool isPressed)
        {
            // Raises the event with this content as the sender, so listeners get the grid content
            // instead of the controller. The controller argument is not used. The event starts
            // with an empty delegate, so raising it with no subscribers does not throw.
            this.Press(this, isPressed);
        }

        /// <summary>
        /// コンテンツのタッチイベント
        /// </summary>
        /// <param name="ListUserCharacterController">キャラクターの一覧のコントローラ</param>
        public void ContentTapped(ListUserCharacterController ListUserCharacterController)
        {
            this.Tapped(this);
        }

        /// <summary>
        /// コンテンツの長押しイベント
        /// </summary>
        /// <param name="ListUserCharacterController">キャラクターの一覧のコントローラ</param>
        public void ContentLongTapped(ListUserCharacterController ListUserCharacterController)
        {
            this.LongTapped(this);
        }

        /// <summary>
        /// コンテンツの指弾きイベント
        /// </summary>
        /// <param name="ListUserCharacterController">キャラクターの一覧のコントローラ</param>
        public void ContentBeginSwipe(ListUserCharacterController ListUserCharacterController)
        {
            this.BeginSwipe(this);
        }

        /// <summary>
        /// コンテンツのドラッグ中イベント
        /// </summary>
        /// <param name="ListUserCharacterController">キャラクターの一覧のコントローラ</param>
        /// <param name="delta">移動量</param>
        public void ContentDragging(ListUserCharacterController ListUserCharacterController, Vector2 delta)
        {
            this.Dragging(this, delta);
        }

        /// <summary>
        /// 情報ラベルに設定する情報を設定する
        /// </summary>
        /// <param name="property">設定する情報</param>
        public void SetDetailLabelTarget(UserCharacterModel.Properties property)
        {
            // Stored even while unbound, so Initialize can apply it later.
            this.detailLabelTarget = property;

            if (this.listDetailedUserCharacterController != null)
            {
                this.listDetailedUserCharacterController.DetailLabelTarget = property;
                // Timing is resynced each time the target changes on a bound controller.
                this.SyncDetailLabelTiming();
            }
        }

        /// <summary>
        /// 全ての詳細ラベルのタイミングを再同期する
        /// </summary>
        public void SyncDetailLabelTiming()
        {
            if (this.listDetailedUserCharacterController != null)
            {
                this.listDetailedUserCharacterController.SyncDetailLabelTiming();
            }
        }

        /// <summary>表示を更新する</summary>
        public void UpdateView()
        {
            // Does nothing while no GameObject is bound.
            if (this.listBanishmentTargetCharacterController != null)
            {
                this.listBanishmentTargetCharacterController.UpdateView();
            }
        }
    }
}
