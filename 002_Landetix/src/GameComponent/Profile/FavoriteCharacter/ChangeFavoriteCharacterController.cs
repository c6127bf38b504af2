/*
 * Lists the user's characters in a scrollable grid so that one can be picked as the favourite,
 * with a sort dialog and open, confirm and cancel animations. Initialize runs a coroutine that
 * loads deck data, waits two frames, builds one grid content per selectable character and applies
 * a date-descending sort. Show then marks the current main character as selected and plays the
 * open animation. Each content's tap handler clears all selection flags, marks the tapped content,
 * raises OnSelectCharacter and makes it the only entry in selectedContent, which
 * GetSelectedUserCharacterModel reads. Grid contents bind to row objects in Initialize and unbind
 * in BeforeDetach; while unbound they keep their selection and detail-label property in fields and
 * apply them on the next bind.
 */
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Profile.FavoriteCharacter
{
    /// <summary>
    /// Implements IBackKeyAcceptable: once the open animation ends, OnShowAnimation registers this
    /// with HistoryManager, and Back then takes the cancel path.
    /// </summary>
    public class ChangeFavoriteCharacterController : GameBehaviour, IBackKeyAcceptable
    {
        private const SortType DEFAULT_SORT_TYPE = SortType.Level;
        private const Landetix.Model.Character.Order DEFAULT_ORDER = Landetix.Model.Character.Order.Desc;

        /// <summary>
        /// The grid's parent must carry a UIPanel, because InitializeCharacterCollection resets
        /// that panel's position and clip offset before it fills the grid.
        /// </summary>
        [SerializeField]
        private UIScrollableGrid uiScrollableGrid;

        /// <summary>
        /// Show sets this to 0 each time the panel opens.
        /// </summary>
        [SerializeField]
        private UIScrollBar uiScrollBar;

        // 右側のキャラクターの切替え用モジュール群
        [SerializeField]
        private ListUserCharacterController switchTimingCharacterController;

        /// <summary>
        /// SetSortType gives this the property that matches the chosen sort, so its detail label
        /// shows the same value the rows show.
        /// </summary>
        [SerializeField]
        private ListDetailedUserCharacterController switchTimingDetailedCharacterController;

        /// <summary>
        /// Its GetTimingInfo is handed to every grid content as the detail-label timer, so every
        /// row is driven by this one component's timing.
        /// </summary>
        [SerializeField]
        private UISwitchingLabel switchTimingLabel;

        /// <summary>
        /// Its GetTimingInfo is handed to every grid content as the mark-sprite timer.
        /// </summary>
        [SerializeField]
        private UISwitchingSprite switchTimingSprite;

        [SerializeField]
        private GameObject sortTypeDialogPrefab;                // ソート設定ダイアログのprefab

        /// <summary>
        /// Counted before filtering, so it includes Material and Money characters that never appear
        /// in the grid.
        /// </summary>
        private int currentPossessionCharacterNum;                  // 現在所持しているキャラクターの数
        /// <summary>
        /// Keyed by UserCharacterModel.InstanceID and holding only selectable characters; it is
        /// rebuilt on every Initialize and stays null until the first build, which Show and
        /// ResetSelection depend on.
        /// </summary>
        private Dictionary<uint, ChangeFavoriteCharacterGridContent> listedUserCharacterMap;  // UserCharacterID -> UserContentMap (選択時に、ここから探す)

        /// <summary>
        /// Rebuilt by ResetDecks on each Initialize and used only to decide whether a character is
        /// shown as organized in a deck.
        /// </summary>
        private DecksModel decks;

        /// <summary>
        /// The initializer and all three animation coroutines share this key, and each coroutine
        /// pairs its Guard with an Unguard at its end.
        /// </summary>
        private const string TouchGuardKey = "ChangeFavoriteCharacterController.GuardKey";

        // ソートに利用する内容の情報
        private SortType currentSortType;
        private Order currentOrder;
        /// <summary>
        /// Creates the grid comparer for each sort and remembers the last one applied through
        /// LastComparer.
        /// </summary>
        private CharacterComparer<ChangeFavoriteCharacterGridContent> characterComparer;


        // 外部公開イベント
        public Action OnCloseCancelStart = () => { };
        public Action OnCloseConfirmStart = () => { };
        public Action OnCanceled = () => { };
        public Action OnConfirmed = () => { };
        public Action<UserCharacterModel> OnSelectCharacter = (userCharacterModel) => { };

        /// <summary>
        /// Holds at most one entry: the tap handler clears it before adding, and Show clears it.
        /// </summary>
        private List<ChangeFavoriteCharacterGridContent> selectedContent = new List<ChangeFavoriteCharacterGridContent>();



        /// <summary>
        /// Awake
        /// </summary>
        public void Awake()
        {
            // The panel starts fully transparent; the initialize, confirm and cancel paths also
            // set alpha back to 0 when they end.
            GetComponent<AnimatedAlpha>().alpha = 0f;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void Initialize(Action callback = null)
        {
            // Returns at once; the callback runs only after the coroutine ends, three frames
            // later.
            StartCoroutine(GetInitializer(callback));
        }

        private System.Collections.IEnumerator GetInitializer(Action callback)
        {
            // Touches stay blocked from deck loading until the list is built.
            TouchGuardManager.Guard(TouchGuardKey);
            // Deck data is read before the frame waits, so IsOrganized flags reflect the decks at
            // the moment Initialize is called.
            this.ResetDecks();

            // 1フレーム遅らせる（Awake、Start起動のため）
            yield return null;
            // Two frames pass before the list is built, so the Awake and Start of the components
            // involved have run first.
            yield return null;
            this.InitializeCharacterCollection();
            // The panel is kept transparent after building, so it stays hidden until Show plays
            // the open animation.
            GetComponent<AnimatedAlpha>().alpha = 0f;
            TouchGuardManager.Unguard(TouchGuardKey);

            // 1フレーム遅らせる
            yield return null;

            // Runs one frame after Unguard, so the caller gets control only once the guard is
            // lifted and the grid has had a frame to lay out.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// デッキ情報の更新
        /// </summary>
        private void ResetDecks()
        {
            // Rebuilds all of the user's decks from scratch, so any change in deck organization
            // since the last Initialize is picked up.
            var builder = new UserDeckModelBuilder();
            var deckMap = builder.BuildAll();
            this.decks = new DecksBuilder().BuildByDeckMap(deckMap);
        }

        /// <summary>
        /// このキャラがお気に入りキャラに選択可能かの判定
        /// </summary>
        /// <param name="userCharacterModel">判定するキャラ情報</param>
        /// <returns>選択可能ならtrue</returns>
        private bool IsSelectableFavoriteCharacter(UserCharacterModel userCharacterModel)
        {
            // わらわらは、お気に入りキャラに設定する意味がないので弾く
            if (userCharacterModel.IsAttribute(CharacterAttributeModel.Types.Material))
            {
                // Characters with the Material attribute are rejected before the Money check;
                // anything else is selectable.
                return(false);
            }

            // お金は、お気に入りキャラに設定する意味がないので弾く
            if (userCharacterModel.IsAttribute(CharacterAttributeModel.Types.Money))
            {
                return(false);
            }

            return(true);
        }

        /// <summary>
        /// キャラクターリストの初期化
        /// </summary>
        private void InitializeCharacterCollection()
        {
            // The sort is reset to Date/Desc on every Initialize, so a sort chosen earlier in the
            // dialog does not carry over to a rebuilt list.
            this.currentSortType = SortType.Date;
            this.currentOrder = Order.Desc;
            this.characterComparer = new CharacterComparer<ChangeFavoriteCharacterGridContent>();

            // UIScrollableGridの自作コードに依存した初期化処理
            UIPanel panel = this.uiScrollableGrid.transform.parent.GetComponent<UIPanel>();
            panel.transform.localPosition = Vector3.zero;
            panel.clipOffset = Vector2.zero;

            this.listedUserCharacterMap = new Dictionary<uint, ChangeFavoriteCharacterGridContent>();
            var contents = new List<IScrollableGridContent>();
            var builder = new UserCharacterBuilder();
            // Copied into a List so the first element can be read by index further down.
            var userCharacters = new List<UserCharacterModel>(builder.BuildAll());
            this.currentPossessionCharacterNum = userCharacters.Count;

            // With no characters, the grid receives an empty contents list, and SetSortType
            // returns early because the map is empty.
            if (this.currentPossessionCharacterNum != 0)
            {
                foreach (var userCharacter in userCharacters)
                {
                    // お気に入りに設定できないキャラクターは除外する
                    if (IsSelectableFavoriteCharacter(userCharacter) == false)
                    {
                        continue;
                    }

                    // デッキに所属している事の評価
                    bool isOrganized = false;
                    // The flag is only stored in the content; it reaches the row as
                    // IsOrganizedInDeck when the content binds in Initialize.
                    if(this.decks.IsOrganized(userCharacter))
                    {
                        isOrganized = true;
                    }

                    var content = new ChangeFavoriteCharacterGridContent(
                        this.GetResourceCache(),
                        userCharacter,
                        this.switchTimingLabel.GetTimingInfo,   // 切替えのタイミング情報を取得する関数
                        this.switchTimingSprite.GetTimingInfo,  // 切替えのタイミング情報を取得する関数
                        isOrganized);

                    // Every content gets its own handler, but all of them share selectedContent
                    // and the map, so only one content ends up selected.
                    content.Tapped += (tappedObj) =>
                    {
                        Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play(Landetix.GameComponent.Common.Sound.AudioCollection.CommonUISE.Select_Normal);
                        // ResetSelection clears the flag on every listed content; IsSelected
                        // updates a sprite only for contents currently bound to a row.
                        this.ResetSelection();
                        tappedObj.IsSelected = true;

                        var selectedUserCharacter = tappedObj.Character;
                        // Raised before selectedContent is updated, so a subscriber that calls
                        // GetSelectedUserCharacterModel here still sees the previous pick.
                        this.OnSelectCharacter(selectedUserCharacter);

                        // 現在選択しているキャラを変更
                        // お気に入りキャラクターは一つしか選択できないので、
                        // 選択キャラのリストにあるものはすべて消す
                        this.selectedContent.Clear();
                        this.selectedContent.Add(tappedObj);
                    };

                    // The map and the contents list hold the same objects: the map is used to look
                    // up and reset selection, the list feeds the grid.
                    this.listedUserCharacterMap[userCharacter.InstanceID] = content;
                    contents.Add(content);


                }

                // The right-hand controllers are initialized with element 0 of the unfiltered
                // list, which can be a Material or Money character that is not in the grid.
                if(userCharacters.Count > 0)
                {
                    // -- 初期値で最初のキャラクターにしておかなくては、レイアウトが崩れるため --
                    var userCharacterNonmalizer = switchTimingCharacterController.GetInitializer(this.GetResourceCache(), userCharacters[0]);
                    // Draining the enumerator with MoveNext runs the whole initializer in this
                    // frame; a yield inside it does not wait a frame here.
                    while (userCharacterNonmalizer.MoveNext()) { }

                    var userCharacterDetailedNormalizer = switchTimingDetailedCharacterController.GetInitializer();
                    // The detailed controller's initializer is also driven to completion
                    // synchronously.
                    while (userCharacterDetailedNormalizer.MoveNext()) { }
                }
            }
            // Contents are assigned first so that SetSortType sorts them, and then
            // UpdateContentsImmediately lays them out within the same call.
            this.uiScrollableGrid.Contents = contents;
            this.SetSortType(this.currentSortType, this.currentOrder);
            this.uiScrollableGrid.UpdateContentsImmediately();
        }

        /// <summary>
        /// 選択状況をクリアする
        /// </summary>
        private void ResetSelection()
        {
            // Clears only the per-content flags; callers clear selectedContent themselves.
            foreach (var mapping in this.listedUserCharacterMap)
            {
                mapping.Value.IsSelected = false;
            }
        }

        /// <summary>
        /// ソートのタイプに対応したプロパティの取得
        /// </summary>
        /// <param name="sortType">ソートのタイプ</param>
        /// <returns>ソートのタイプに対応したプロパティ</returns>
        private UserCharacterModel.Properties GetPropertyForSortType(SortType sortType)
        {
            // Maps a sort type to the property shown in the detail label; any type without a case
            // falls back to CharacterLevel.
            switch (sortType)
            {
                case SortType.Date:
                    return UserCharacterModel.Properties.CreatedAt;
                case SortType.Rarity:
                    return UserCharacterModel.Properties.Rarity;
                case SortType.Life:
                    return UserCharacterModel.Properties.Life;
                case SortType.Defense:
                    // The Defense sort shows the property spelled Defence.
                    return UserCharacterModel.Properties.Defence;
                case SortType.Cost:
                    return UserCharacterModel.Properties.Cost;
                case SortType.BelongingTo:
                    return UserCharacterModel.Properties.BelongingTo;
                case SortType.Level:
                    return UserCharacterModel.Properties.CharacterLevel;
                case SortType.Attack:
                    return UserCharacterModel.Properties.Attack;
                case SortType.Wisdom:
                    return UserCharacterModel.Properties.Wisdom;
                case SortType.Luck:
                    return UserCharacterModel.Properties.Luck;
                default:
                    return UserCharacterModel.Properties.CharacterLevel;
            }
        }

        /// <summary>
        /// 選択中のキャラクターの取得
        /// </summary>
        /// <returns>選択中のキャラクター</returns>
        public UserCharacterModel GetSelectedUserCharacterModel()
        {
            // 選択しているオブジェクト
            // 選択しているオブジェクトは一つのみ
            if (this.selectedContent.Count != 0)
            {
                // Reads the first entry only, which is the sole entry given how the tap handler
                // fills the list.
                var content = this.selectedContent[0];
                return content.Character;
            }

            // Show marks the main character through IsSelected but does not add it to
            // selectedContent, so this returns null until a row is tapped after Show.
            return null;
        }

        /// <summary>
        /// ソート設置
        /// </summary>
        /// <param name="sortType">ソートのタイプ</param>
        /// <param name="order">ソートの種類</param>
        private void SetSortType(SortType sortType, Order order)
        {
            // The new values are stored even when the list is empty, so the sort dialog still
            // opens with the last choice.
            this.currentSortType = sortType;
            this.currentOrder = order;

            // The comparer is set before the empty check, so the grid holds it even when there is
            // nothing to sort yet.
            this.uiScrollableGrid.Comparer = this.characterComparer.GetComparer(this.currentSortType, this.currentOrder); ;
            if (this.listedUserCharacterMap == null || this.listedUserCharacterMap.Count == 0)
            {
                return;
            }

            // キャラクターの並び替えが重いのでここで計測
            float lastTime = Time.realtimeSinceStartup;
            // realtimeSinceStartup is in seconds, so the difference is multiplied by 1000; a sort
            // of 0.0123 s logs as 12.3000msec.
            this.uiScrollableGrid.Sort();
            // Records the comparer that was actually applied as the comparer's LastComparer.
            this.characterComparer.LastComparer = this.uiScrollableGrid.Comparer;
            Debug.Log(string.Format("Consumed {0:F4}msec for sort",
                (Time.realtimeSinceStartup - lastTime) * 1000f));

            // The detailed controller and each content get the same property; unbound contents
            // only store it and apply it on their next bind.
            var property = this.GetPropertyForSortType(sortType);
            this.switchTimingDetailedCharacterController.DetailLabelTarget = property;
            this.switchTimingDetailedCharacterController.SyncDetailLabelTiming();
            foreach (var mapping in this.listedUserCharacterMap.Values)
            {
                mapping.SetDetailLabelTarget(property);
            }
        }

        private IResourceCache GetResourceCache()
        {
            return CachedResourceManager.Instance.ResourceCache;
        }

        /// <summary>
        /// 戻るボタンが押されています
        /// </summary>
        public void Back()
        {
            // The back key runs the same cancel animation and events as the Cancel button.
            this.OnClickCancel();
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            // Clears both the flags and the selected list, so each Show begins with no tapped
            // selection.
            ResetSelection();
            this.selectedContent.Clear();

            // The user model's UserCharacterID is an instance ID and is matched against the map's
            // keys; 0 means no main character is set.
            var userModel = ModelFacade.Get<UserModel>();
            var mainCharacterID = userModel.UserCharacterID;
            // Initialize must have finished first, because the map is null until
            // InitializeCharacterCollection runs; a main character that was filtered out or is
            // missing from the map is simply not marked.
            if (mainCharacterID != 0 && this.listedUserCharacterMap.ContainsKey(mainCharacterID) && this.listedUserCharacterMap[mainCharacterID] != null)
            {
                this.listedUserCharacterMap[mainCharacterID].IsSelected = true;
            }
            this.uiScrollBar.value = 0f;

            // The open animation holds its own touch guard and registers the back key when it
            // ends.
            StartCoroutine(this.OnShowAnimation());
        }

        /// <summary>
        /// ソートボタンを押したときのイベント
        /// </summary>
        public void OnSortOrderButtonClicked()
        {
            // The guard covers only the creation and opening of the dialog and is lifted right
            // after Open returns, not when the dialog closes.
            TouchGuardManager.Guard("ChangeFavoriteCharacterController.OnSortOrderButtonClicked");

            // The dialog is created under the UIRoot, not under this panel, and then brought to
            // the front.
            var sortTypeDialogObj = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject, this.sortTypeDialogPrefab);
            sortTypeDialogObj.ToForefront(false);

            var sortTypeDialog = sortTypeDialogObj.GetComponent<UserCharacterSortTypeDialogController>();
            // A null sortType means no choice was made and nothing changes; when sortType has a
            // value, order is read with .Value and must have one too.
            sortTypeDialog.SortTypeSelected += (sortType, order) =>
            {
                if (sortType.HasValue)
                {
                    this.SetSortType(sortType.Value, order.Value);
                }
            };
            // The dialog opens with the sort and order that are currently applied.
            sortTypeDialog.Open(this.currentSortType, this.currentOrder);

            TouchGuardManager.Unguard("ChangeFavoriteCharacterController.OnSortOrderButtonClicked");
        }

        /// <summary>
        /// 決定ボタンを押したときのイベント
        /// </summary>
        public void OnClickConfirm()
        {
            // The confirm coroutine raises OnCloseConfirmStart at once and OnConfirmed only after
            // the animation ends.
            StartCoroutine(OnClickConfirmAnimation());
        }

        /// <summary>
        /// Cancelボタンを押したときのイベント
        /// </summary>
        public void OnClickCancel()
        {
            // The cancel coroutine raises OnCloseCancelStart at once and OnCanceled only after the
            // animation ends.
            StartCoroutine(OnClickCancelAnimation());
        }

        #region アニメーション

        // 表示アニメーション
        private System.Collections.IEnumerator OnShowAnimation()
        {
            // Touches stay blocked for the whole open clip.
            TouchGuardManager.Guard(TouchGuardKey);
            GetComponent<AnimatedAlpha>().alpha = 0f;
            var anim = GetComponent<Animation>();
            anim.Play("Open");
            // The back key is registered only after the clip finishes, so pressing back during the
            // opening does not reach Back.
            while (anim.isPlaying)
            {
                yield return null;
            }

            // 戻るキー反応に登録（先に表示したものから順に反応する）
            HistoryManager.PushBackableElem(this);
            TouchGuardManager.Unguard(TouchGuardKey);
        }

        // 決定ボタンを押したときのアニメーション
        private System.Collections.IEnumerator OnClickConfirmAnimation()
        {
            TouchGuardManager.Guard(TouchGuardKey);

            // Raised before the clip plays, so listeners can start their own transitions alongside
            // it.
            this.OnCloseConfirmStart();
            var anim = GetComponent<Animation>();
            // The clip name must match the Animation component's clip exactly as spelled here.
            anim.Play("Comfirm");
            while (anim.isPlaying)
            {
                yield return null;
            }

            // The order is hide, remove from back-key history, raise the event, then unguard, so
            // OnConfirmed handlers run while touches are still blocked.
            GetComponent<AnimatedAlpha>().alpha = 0f;
            HistoryManager.RemoveBackableElem(this);
            this.OnConfirmed();
            TouchGuardManager.Unguard(TouchGuardKey);
        }

        // キャンセルボタンを押したときのアニメーション
        private System.Collections.IEnumerator OnClickCancelAnimation()
        {
            TouchGuardManager.Guard(TouchGuardKey);

            // Mirrors the confirm path with the Cancel clip and the cancel events.
            this.OnCloseCancelStart();
            var anim = GetComponent<Animation>();
            anim.Play("Cancel");
            while(anim.isPlaying) {
                yield return null;
            }

            // As with confirm, OnCanceled runs before the touch guard is lifted.
            GetComponent<AnimatedAlpha>().alpha = 0f;
            HistoryManager.RemoveBackableElem(this);
            this.OnCanceled();
            TouchGuardManager.Unguard(TouchGuardKey);
        }

        #endregion
    }

    /// <summary>
    /// お気に入りキャラ変更用リスト中のアイテム
    /// </summary>
    public class ChangeFavoriteCharacterGridContent : CharacterScrollableGridContent<UserCharacterModel>
    {
        /// <summary>
        /// Used only when the content binds to a row, to load that row's character display.
        /// </summary>
        private IResourceCache resourceCache;
        private ListUserCharacterController listUserCharacterController;
        private ListDetailedUserCharacterController listDetailedUserCharacterController;
        private ListSelectionUserCharacterController listSelectionUserCharacterController;
        /// <summary>
        /// Passed to the detailed row controller on bind, so rows follow the shared switching
        /// timing.
        /// </summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;
        private Func<SwitchingTimingInfo> markSpriteTimer;
        /// <summary>
        /// Fixed at construction from the deck check; it is reapplied to whichever row the content
        /// binds to.
        /// </summary>
        private bool isOrganized;
        /// <summary>
        /// Kept on the content, not the row, so a selection survives the row being detached and
        /// reused.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Defaults to CharacterLevel until SetSortType from the owning controller replaces it.
        /// </summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;

        public ChangeFavoriteCharacterGridContent(IResourceCache resourceCache, UserCharacterModel userCharacter, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> markSpriteTimer, bool isOrganized)
        {
            this.resourceCache = resourceCache;
            this.Character = userCharacter;
            this.detailLabelTimer = detailLabelTimer;
            this.markSpriteTimer = markSpriteTimer;
            this.isOrganized = isOrganized;
        }

        public override bool HasOriginalContent
        {
            get { return false; }
        }

        public override GameObject OriginalContent
        {
            get { return null; }
        }

        public override uint CharacterID
        {
            get { return this.Character.CharacterID; }
        }

        /// <summary>
        /// This content has no unit: the getter always returns null and the setter ignores the
        /// value.
        /// </summary>
        public override byte? UnitID
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// The grid's Date sort uses the character's creation time.
        /// </summary>
        public override long Date
        {
            get { return this.Character.CreatedAt; }
        }

        public override uint Rarity
        {
            get { return this.Character.Rarity; }
        }

        public override uint Life
        {
            get { return this.Character.Life; }
        }

        public override uint Defense
        {
            get { return this.Character.Defense; }
        }

        public override uint Cost
        {
            get { return this.Character.Cost; }
        }

        public override string ClanName
        {
            get { return this.Character.ClanName; }
        }

        public override uint CharacterLevel
        {
            get { return this.Character.CharacterLevel; }
        }

        public override uint AttributeID
        {
            get { return this.Character.AttributeID; }
        }

        public override uint Attack
        {
            get { return this.Character.Attack; }
        }

        public override uint Wisdom
        {
            get { return this.Character.Wisdom; }
        }

        public override string Kana
        {
            get { return this.Character.Kana; }
        }

        public override uint Luck
        {
            get { return this.Character.Luck; }
        }

        public override uint CharacterTypeID
        {
            // Reports the character's current type ID.
            get { return this.Character.CurrentCharacterTypeID; }
        }

        public override bool IsProtected
        {
            get
            {
                return this.Character.IsProtected;
            }
        }

        public override uint EnhancementMaturity
        {
            get { return this.Character.EnhancementMaturity; }
        }

        /// <summary>
        /// Each event starts with an empty handler, so the forwarding methods can raise it without
        /// a null check.
        /// </summary>
        public event Action<ChangeFavoriteCharacterGridContent, bool> Press = (a, b) => { };
        public event Action<ChangeFavoriteCharacterGridContent> Tapped = (a) => { };
        public event Action<ChangeFavoriteCharacterGridContent> LongTapped = (a) => { };
        public event Action<ChangeFavoriteCharacterGridContent> BeginSwipe = (a) => { };
        public event Action<ChangeFavoriteCharacterGridContent, Vector2> Dragging = (a, b) => { };


        /// <summary>
        /// The setter always stores the value, but updates the selection sprite only while the
        /// content is bound to a row.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                if (this.listSelectionUserCharacterController != null)
                {
                    this.listSelectionUserCharacterController.Select(this.isSelected);
                }
            }
        }

        /// <summary>
        /// Called when the grid binds this content to a row object, which must carry all three
        /// controllers; it subscribes the forwarders, then applies the stored organization flag,
        /// selection and detail target.
        /// </summary>
        public override void Initialize(GameObject gameObject)
        {
            this.listUserCharacterController = gameObject.GetComponent<ListUserCharacterController>();
            this.listDetailedUserCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();
            this.listSelectionUserCharacterController = gameObject.GetComponent<ListSelectionUserCharacterController>();
            this.listUserCharacterController.Press += this.ContentPress;
            this.listUserCharacterController.Tapped += this.ContentTapped;
            this.listUserCharacterController.BeginSwipe += this.ContentBeginSwipe;
            this.listUserCharacterController.Dragging += this.ContentDragging;

            // デッキに編成されている状態の設定
            this.listUserCharacterController.IsOrganizedInDeck = this.isOrganized;

            // Drained with MoveNext so the row is fully set up before the grid continues, with no
            // frame waits.
            var init = this.listUserCharacterController.GetInitializer(this.resourceCache, this.Character);
            while (init.MoveNext()) { }

            // A null resource cache is passed; only the detail-label timer is supplied.
            var init2 = this.listDetailedUserCharacterController.GetInitializer(null, this.detailLabelTimer);
            while (init2.MoveNext()) { }

            // 初期化之後、選択状態を反映させる
            this.listSelectionUserCharacterController.Select(this.isSelected);

            // Reapplies the stored detail property, so a row reused after a sort change shows the
            // current one.
            this.SetDetailLabelTarget(this.detailLabelTarget);
        }
        
        /// <summary>
        /// Removes exactly the four handlers added in Initialize, so a reused row no longer raises
        /// events for this content, and drops the controller references so later setters only store
        /// their values.
        /// </summary>
        public override void BeforeDetach(GameObject gameObject)
        {
            this.listUserCharacterController.Press -= this.ContentPress;
            this.listUserCharacterController.Tapped -= this.ContentTapped;
            this.listUserCharacterController.BeginSwipe -= this.ContentBeginSwipe;
            this.listUserCharacterController.Dragging -= this.ContentDragging;
            this.listUserCharacterController = null;
            this.listDetailedUserCharacterController = null;
            this.listSelectionUserCharacterController = null;
        }

        public void ContentPress(ListUserCharacterController ListCardCharacterController, bool isPressed)
        {
            // Each forwarder re-raises the row event with this content, so subscribers get the
            // character model rather than the row.
            this.Press(this, isPressed);
        }

        public void ContentTapped(ListUserCharacterController ListCardCharacterController)
        {
            this.Tapped(this);
        }

        public void ContentLongTapped(ListUserCharacterController ListCardCharacterController)
        {
            this.LongTapped(this);
        }

        public void ContentBeginSwipe(ListUserCharacterController ListCardCharacterController)
        {
            this.BeginSwipe(this);
        }

        public void ContentDragging(ListUserCharacterController ListCardCharacterController, Vector2 delta)
        {
            this.Dragging(this, delta);
        }

        /// <summary>
        /// A non-null listUserCharacterController serves as the "bound" check; all three
        /// controllers are set together in Initialize and cleared together in BeforeDetach.
        /// </summary>
        public void SetDetailLabelTarget(UserCharacterModel.Properties property)
        {
            this.detailLabelTarget = property;
            if (this.listUserCharacterController != null)
            {
                this.listDetailedUserCharacterController.DetailLabelTarget = property;
                this.SyncDetailLabelTiming();
                this.SyncMarkSpriteTiming();
            }
        }

        public void SyncDetailLabelTiming()
        {
            if (this.listUserCharacterController != null)
            {
                // Delegates to the bound row's detailed controller; nothing happens while unbound.
                this.listDetailedUserCharacterController.SyncDetailLabelTiming();
            }
        }

        public void SyncMarkSpriteTiming()
        {
            if (this.listUserCharacterController != null)
            {
            }
        }
    }

    /// <summary>
    /// キャラクター選択時のリストの処理
    /// </summary>
    public class ListSelectionUserCharacterController : GameBehaviour
    {
        /// <summary>
        /// 赤色で表示される項目
        /// </summary>
        [SerializeField]
        private UISprite selectionSprite;

        /// <summary>
        /// 選択時の挙動
        /// </summary>
        /// <param name="bEnable">選択状態にするならtrue</param>
        public void Select(bool bEnable)
        {
            // Unity's object bool check also skips the call when the sprite was never assigned or
            // has been destroyed.
            if(this.selectionSprite) {
                this.selectionSprite.gameObject.SetActive(bEnable);
            }

        }
    }
}
