/*
 * Runs the screen where the player picks up to ten owned characters and dismisses them for money.
 * Initialize starts the GetInitializer coroutine, which waits frames for layout, builds the
 * character list through InitializeCharacterCollection and then animates the buttons in. A tap on
 * a list item goes to AddBanishmentTarget or RemoveBanishmentTarget, which keep banishmentModel's
 * target array, currentBanishmentTargetCharacterList, the numbered icons, the snapping band and
 * the money labels in the same order. The execute button either runs ExecuteBanishment directly or
 * opens one of four rarity-based confirmation dialogs. After the server call,
 * ProcessPostBanishmentRoutine fades the grid out, rebuilds the list and counts the money up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using TeldaRel.DeAL;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.CharacterBanishment;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.CharacterReinforce;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Facebook;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.HadoopLogs;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.Banishment;
using Landetix.Model.Inventory;
using Landetix.SceneRoot;
using Landetix.Model.Animation;
using Landetix.GameComponent.CharacterBanishment.AutoBanishment;

// CharacterBanishmentRootScene
namespace Landetix.SceneRoot
{
    /// <summary>
    /// Back only forwards to BackButtonClicked, so the back key and the on-screen back button both
    /// switch to the City scene.
    /// </summary>
    public class CharacterBanishmentRoot : SceneRoot, IBackKeyAcceptable
    {
        /// <summary>
        /// キャラクター解雇シーンに対するResourceCache
        /// </summary>
        private IResourceCache resourceCache;
        private const SortType DEFAULT_SORT_TYPE = SortType.RecommendedBanishment;
        private const Order DEFAULT_ORDER = Order.Asc;
        /// <summary>
        /// AddBanishmentTarget stops quietly once this many targets are chosen. Number slots are
        /// looked up by the target count as a string, so characterNumbers needs a child with each
        /// name from 1 up to this cap.
        /// </summary>
        private const int MAX_SELECTABLE_CHARACTER_NUM = 10;

        /// <summary>
        /// Shared by number icon taps, arrow taps and HideAlertBanishment. Most callers release it
        /// only in the snap completion callback, so input stays blocked while the band moves.
        /// </summary>
        private const string TouchGuardKey = "CharacterBanishmentRoot.ArrowClicked";

        [SerializeField]
        private UITexture background;
        /// <summary>
        /// キャラリスト
        /// </summary>
        [SerializeField]
        private UIScrollableGrid listItemGrid;
        /// <summary>
        /// 強化素材キャラグリッド
        /// </summary>
        [SerializeField]
        private GameObject thumbnailGrid;
        /// <summary>
        /// Shown only when the player owns no characters at all. It stays hidden when characters
        /// exist but every one is deck-set or favorite.
        /// </summary>
        [SerializeField]
        private GameObject noExistsBanishableCharacterLabel;
        /// <summary>
        /// Holds current money plus the expected earnings, capped at the inventory maximum. It is
        /// visible only while at least one target is selected.
        /// </summary>
        [SerializeField]
        private UILabel earnMoneyLabel;
        [SerializeField]
        private UILabel currentMoneyLabel;
        /// <summary>
        /// Shown and hidden together with earnMoneyLabel, between the current and resulting
        /// amounts.
        /// </summary>
        [SerializeField]
        private UILabel arrow;
        /// <summary>
        /// RecalculateEarnMoney sets this without animation to the money held before dismissal.
        /// ShowMoneyStatusAnimation then moves it to the value returned after dismissal.
        /// </summary>
        [SerializeField]
        private CountupUILabel moneyLabel;
        /// <summary>
        /// Null-checked before use, like moneyParent below. Both effects play only when money goes
        /// up.
        /// </summary>
        [SerializeField]
        private GlowUISprite moneySprite;
        [SerializeField]
        private ZoomObject moneyParent;
        /// <summary>
        /// Shows "owned/limit", with the owned count in red when it is above the limit.
        /// </summary>
        [SerializeField]
        private UILabel characterPossessionNumLabel;
        /// <summary>
        /// Each child here is a 1-based number slot with an "Icon" button. It is keyed in
        /// characterNumberMap by its transform name.
        /// </summary>
        [SerializeField]
        private Transform characterNumbers;
        /// <summary>
        /// OnBanishmentButtonTapped picks one of these four dialogs from the rarity mix of the
        /// warned targets. Yes on any of them runs ExecuteBanishment.
        /// </summary>
        [SerializeField]
        private CharacterBanishmentConfirmDialog confirmDialogA;
        [SerializeField]
        private CharacterBanishmentConfirmDialog confirmDialogB;
        [SerializeField]
        private CharacterBanishmentConfirmDialog confirmDialogC;
        [SerializeField]
        private CharacterBanishmentConfirmDialog confirmDialogD;
        [SerializeField]
        private GameObject sortTypeDialogPrefab;
        [SerializeField]
        private GameObject sortTypeButton;
        [SerializeField]
        private GameObject autoTargetButton;
        /// <summary>
        /// GetInitializer compares the sprite already in the scene with this name to decide the
        /// starting isAutoTargetOn value.
        /// </summary>
        [SerializeField]
        private string autoTargetOnButtonSpriteName = "ButtonAutoBanishmentOn";
        [SerializeField]
        private string autoTargetOffButtonSpriteName = "ButtonAutoBanishmentOff";
        [SerializeField]
        private UISprite autoTargetButtonSprite;
        [SerializeField]
        private GameObject backButton;
        [SerializeField]
        private GameObject executeButton;
        /// <summary>
        /// Initialized synchronously in InitializeCharacterCollection from the first owned
        /// character's ID.
        /// </summary>
        [SerializeField]
        private ListUserCharacterController switchTimingCharacterController;
        /// <summary>
        /// SetSortType sets its DetailLabelTarget, so its detail label follows the current sort
        /// key.
        /// </summary>
        [SerializeField]
        private ListDetailedUserCharacterController switchTimingDetailedCharacterController;
        /// <summary>
        /// GetTimingInfo from this label and from switchTimingSprite is handed to every grid
        /// content, so list items and band items switch together.
        /// </summary>
        [SerializeField]
        private UISwitchingLabel switchTimingLabel;
        [SerializeField]
        private UISwitchingSprite switchTimingSprite;
        /// <summary>
        /// 解雇対象として選択中のキャラリスト
        /// </summary>
        [SerializeField]
        private UIScrollableGrid characterBandGrid;
        /// <summary>
        /// The snapper's CurrentSnapTarget is the single source of the selected band index. It is
        /// read by GetCurrentSelectedBandIndex.
        /// </summary>
        [SerializeField]
        private UIScrollView characterBandScrollView;
        [SerializeField]
        private UIScrollViewSnapper characterBandSnapper;
        /// <summary>
        /// Visibility comes from UpdateBandArrow. Both arrows are hidden while a flick is in
        /// progress.
        /// </summary>
        [SerializeField]
        private UISprite characterBandLeftArrow;
        [SerializeField]
        private UISprite characterBandRightArrow;
        /// <summary>
        /// Parent for the character detail screen and the auto-selection dialog. The sort dialog
        /// finds its UIRoot with GetComponentInChildren instead.
        /// </summary>
        [SerializeField]
        private UIRoot uiRoot;
        /// <summary>
        /// Kept at alpha 0 during the first frames of GetInitializer, while the grids settle, and
        /// set to 1 afterwards.
        /// </summary>
        [SerializeField]
        private UIRect container;
        [SerializeField]
        private GameObject characterDetailPrefab;
        /// <summary>
        /// Setup is called after the list contents exist, and MoveStart is called once the
        /// container is visible.
        /// </summary>
        [SerializeField]
        private MaskForItemList maskForItemList;
        /// <summary>
        /// Shown together with alertSprite whenever no target is selected. See UpdateAlertSprite
        /// and HideAlertBanishment.
        /// </summary>
        [SerializeField]
        private GameObject maskForCharacterBandGrid;
        [SerializeField]
        private GameObject alertSprite;
        /// <summary>
        /// Switched on by ExecuteBanishment after a successful call. The first line of
        /// HideAlertBanishment switches it off, and that runs on every band rebuild.
        /// </summary>
        [SerializeField]
        private GameObject alertBanishment;
        /// <summary>
        /// リスト表示されているキャラクターマップ
        /// </summary>
        private IDictionary<uint, BanishmentCharacterListGridContent> listedUserCharacterMap = null;
        /// <summary>
        /// 解雇キャラ候補
        /// </summary>
        private List<BanishmentCharacterListGridContent> currentBanishmentTargetCharacterList = new List<BanishmentCharacterListGridContent>();
        /// <summary>
        /// キャラ番号のMap
        /// </summary>
        private IDictionary<string, Transform> characterNumberMap = null;
        /// <summary>
        /// Holds the ordered target characters, the expected earnings, deck membership checks and
        /// the server call. currentBanishmentTargetCharacterList keeps the same order, and each
        /// content's SelectedIndex is its position plus one.
        /// </summary>
        private BanishmentModel banishmentModel;

        // Sort
        private SortType currentSortType;
        private Order currentOrder;
        /// <summary>
        /// Built with the CharacterBanishment weight type. SetSortType stores the grid's comparer
        /// back into LastComparer after every sort.
        /// </summary>
        private CharacterComparer<BanishmentCharacterListGridContent> characterComparer;

        // posession
        private int currentPossessionCharacterNum;

        // displaying trait state
        private TraitDisplayState currentTraitDisplayState = TraitDisplayState.Original;

        // ANIMATION
        Model.Animation.TimeLine timeLine = new Model.Animation.TimeLine();

        // auto banishment
        private bool isAutoTargetOn = false;
        /// <summary>
        /// The resting position saved in GetInitializer before the button is shifted left and slid
        /// back in.
        /// </summary>
        private Vector3 autoTargetButtonDefaultPosition;
        /// <summary>
        /// The button starts 200 units to the left of its resting position.
        /// </summary>
        private Vector3 autoTargetButtonAnimDistance = new Vector3(200.0f, 0.0f, 0.0f);



        #region ResourcesRoot


        /// <summary>
        /// Registers for the back key, sets up the HUD for this screen and hands the rest of setup
        /// to a coroutine that has to wait frames.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Makes this scene the receiver of back-key handling, which ends up in Back.
            HistoryManager.PushBackableElem(this);

            // Initialize HUD
            HudManager.ResetAnchors();
            // The header is hidden and the footer switches to its CharacterBanishment mode.
            HudManager.HideHeader(); // ヘッダーを非表示にする
            HudManager.ShowFooter(HudMode.CharacterBanishment); // フッターを表示する

            // Setup needs frame waits for grid layout, so it cannot run inside Initialize itself.
            StartCoroutine(GetInitializer());
        }

        public void Back()
        {
            BackButtonClicked();
        }

        /// <summary>
        /// Queued resource requests are dropped first, then every cached resource is released,
        /// including the background and thumbnail textures taken from resourceCache.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();
        }

        protected override void OnSceneTransitionFinished()
        {
            // A coroutine is used so the tutorial check can wait two frames.
            StartCoroutine(SceneTransitionFinishedEnumerator());
        }

        /// <summary>
        /// The first-time tutorial for opening the sell screen is prepared first, then progress is
        /// tried with its trigger. This only happens after two frames, once the transition has
        /// settled.
        /// </summary>
        IEnumerator SceneTransitionFinishedEnumerator()
        {
            // 定期スタート後2Frame待ってからダイアログを表示する
            yield return null;
            yield return null;
            TutorialDirector.Instance.PrepareFirstTime(TutorialID.FirstCharaSellOpen);
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.SellCharacterFirstTime);
        }

        /// <summary>
        /// The order of steps matters: hide the container, build the background, wire events, wait
        /// a frame, reset the scroll, build the list, wait a frame, show the container, then run
        /// the entrance animations.
        /// </summary>
        public IEnumerator GetInitializer()
        {  
            // Hides the layout while grid positions are still settling across the next frames.
            container.alpha = 0;

            // Initialize
            currentSortType = SortType.RecommendedBanishment;
            currentOrder = Order.Asc;

            // Every texture and thumbnail on this screen is loaded through this cache, and
            // OnSceneUnloadStarted disposes all of it.
            resourceCache = CachedResourceManager.Instance.ResourceCache;

            // Get Background Texture
            var bgTexture = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground.png");
            var bgMaskTexture = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground_mask.png");
            background.mainTexture = bgTexture;
            // A copy of the material gets the main and mask textures, so the shared material used
            // elsewhere is left unchanged.
            Material backgroundMaterial = new Material(background.material);
            backgroundMaterial.SetTexture("_MainTex", bgTexture);
            backgroundMaterial.SetTexture("_MaskTex", bgMaskTexture);
            background.material = backgroundMaterial;

            // All four confirmation dialogs lead to the same execution step.
            confirmDialogA.OnYesButtonClicked += ExecuteBanishment;
            confirmDialogB.OnYesButtonClicked += ExecuteBanishment;
            confirmDialogC.OnYesButtonClicked += ExecuteBanishment;
            confirmDialogD.OnYesButtonClicked += ExecuteBanishment;

            this.banishmentModel = new BanishmentModel();
            this.characterComparer = new CharacterComparer<BanishmentCharacterListGridContent>(CharacterComparer<BanishmentCharacterListGridContent>.CharacterAttributeWeightType.CharacterBanishment);

            // Set character band tapped listener
            Transform[] numbers = characterNumbers.GetComponentsInChildren<Transform>();
            this.characterNumberMap = new Dictionary<string, Transform>();
            for (int i = 0; i < numbers.Length; ++i)
            {
                if (numbers[i].name == "CharacterNumbers")
                {
                    continue;
                }

                // The slot's name, for example "3", becomes the key that AddBanishmentTarget and
                // the icon methods build from a 1-based number.
                this.characterNumberMap[numbers[i].name] = numbers[i];
                UIButton button = numbers[i].FindChild("Icon").GetComponent<UIButton>();
                EventDelegate.Add(button.onClick, new EventDelegate.Callback(CharacterNumberClicked));
            }

            // registration
            if (this.characterBandLeftArrow != null)
            {
                UIButton button = this.characterBandLeftArrow.GetComponent<UIButton>();
                EventDelegate.Add(button.onClick, new EventDelegate.Callback(LeftArrowClicked));
            }

            if (this.characterBandRightArrow != null)
            {
                UIButton button = this.characterBandRightArrow.GetComponent<UIButton>();
                EventDelegate.Add(button.onClick, new EventDelegate.Callback(RightArrowClicked));
            }


            // Note : 1フレーム待たないと各グリッドの位置がスッキリしない
            yield return null;

            //   1、スクロールの初期位置を(0,0,0)にしている
            //   2、スクロールの初期量を(0,0)にしている
            var clipPanel = listItemGrid.transform.parent.GetComponent<UIPanel>();
            clipPanel.transform.localPosition = Vector3.zero;
            clipPanel.clipOffset = Vector2.zero;

            // Builds the list, the empty band and the money and possession labels from current
            // player data.
            InitializeCharacterCollection();

            maskForItemList.Setup();

            // Note:次の処理の前にもう1フレーム待たないと、状態がスッキリしないようだ。
            yield return null;

            container.alpha = 1;

            // アニメーの開始
            maskForItemList.MoveStart();


            // auto target
            isAutoTargetOn = autoTargetButtonSprite.spriteName == autoTargetOnButtonSpriteName;
            
            // 設定と異なる場合はスプライトを切り替える
            if (this.ShouldToggleAutoTargetButtonSprite())
            {
                this.ToggleAutoTargetButtonSprite();
            }

            // ページ遷移時のアニメーションのためにデフォルトの位置を退避
            autoTargetButtonDefaultPosition = autoTargetButton.transform.localPosition;
            
            // オートターゲットボタンはある程度左にずれた位置からアニメーションを開始
            autoTargetButton.transform.localPosition = autoTargetButtonDefaultPosition - autoTargetButtonAnimDistance;
            MoveAutoTargetButton(autoTargetButtonDefaultPosition);


            //並び替えボタンの動き
            iTween.MoveFrom(sortTypeButton, iTween.Hash(
                                "position", sortTypeButton.transform.localPosition + new Vector3(200, 0, 0),
                                "islocal", true,
                                "easeType", "linear",
                                "time", 0.5f));

            //戻るボタンの動き
            iTween.MoveFrom(backButton, iTween.Hash(
                                "position", backButton.transform.localPosition + new Vector3(-100, 0, 0),
                                "islocal", true,
                                "easeType", "linear",
                                "time", 0.5f));

            // Execution stays disabled until AddBanishmentTarget adds the first target.
            executeButton.GetComponent<UIButton>().isEnabled = false;

            // キャラクターバンドのスナップイベントハンドラ登録
            characterBandSnapper.FlickSnapStarted += OnCharacterFlickStarted;
            characterBandSnapper.Snapped += OnCharacterSnapped;

            yield break;
        }

        /// <summary>
        /// キャラクターバンドの操作中かどうかを返す
        /// </summary>
        public bool IsSnapping()
        {
            //  解雇対象のキャラが一体もいない場合は false
            if (currentBanishmentTargetCharacterList.Count == 0)
            {
                return false;
            }
            return characterBandSnapper.IsSnapping;
        }

        /// <summary>
        /// キャラクターバンドのフリック開始イベントハンドラ
        /// </summary>
        public void OnCharacterFlickStarted()
        {
            // アローカーソルを非表示にする ※再生中に左右どちらかのアローボタンをタップされた場合は有効な操作ではないので表示させない
            characterBandLeftArrow.gameObject.SetActive(false);
            characterBandRightArrow.gameObject.SetActive(false);

            // キャラクター選択中のグループ番号を全て非アクティブにする
            InactivateAllCharacterNumberIcon();
            Debug.Log("OnCharacterFlickStarted");
        }

        /// <summary>
        /// キャラクターバンドのスナップ完了イベントハンドラ
        /// </summary>
        /// <param name="pages">スナップするページ数</param>
        /// <param name="snapped">パネルサイズとドラッグ量から算出されたスナップ量</param>
        public void OnCharacterSnapped(int pages, int snapped)
        {
            int currentIndex = GetCurrentSelectedBandIndex();

            // Note:キャラクター選択中のグループ番号を全て非アクティブにする
            InactivateAllCharacterNumberIcon();

            // Note:現在表示されているIndexのIconのBGのアニメーションを動かす
            ActivateCharacterNumberIcon(currentIndex + 1);
            UpdateBandArrow(currentIndex);
            Debug.Log("OnCharacterSnapped");
        }

        /// <summary>
        /// 解雇キャラクター番号タップ時の処理
        /// </summary>
        public void CharacterNumberClicked()
        {
            // ボタン押下操作ガード処理開始
            TouchGuardManager.Guard(TouchGuardKey);

            // アクティブになっているアイコンをインアクティブにする
            InactivateCharacterNumberIcon(GetCurrentSelectedBandIndex() + 1);

            // UIButton.current is the tapped Icon button, and its parent's name is the slot
            // number. For example, slot "4" gives nextIndex 3 and a snap to 3 times CellWidth.
            int nextIndex = int.Parse(UIButton.current.transform.parent.name) - 1;

            // タップしたアイコンをアクティブにする
            ActivateCharacterNumberIcon(nextIndex + 1);

            // スナップ
            characterBandSnapper.SnapTo(new Vector3(nextIndex * characterBandGrid.CellWidth, 0, 0), false, () =>
            {
                // 左右のアロー表示 or 非表示
                UpdateBandArrow(nextIndex);

                // ボタン押下操作ガード処理終了
                TouchGuardManager.Unguard(TouchGuardKey);
            });
        }

        /// <summary>
        /// 左矢印タップ時の処理
        /// </summary>
        public void LeftArrowClicked()
        {
            // 矢印押下操作ガード処理開始
            TouchGuardManager.Guard(TouchGuardKey);

            // GetCurrentSelectedBandIndex is called several times here. It returns the same value
            // each time because the snapper has not moved yet.
            if (GetCurrentSelectedBandIndex() > 0)
            {
                // アクティブになっているアイコンをインアクティブにする
                InactivateCharacterNumberIcon(GetCurrentSelectedBandIndex() + 1);

                int nextIndex = GetCurrentSelectedBandIndex() - 1;

                // タップしたアイコンをアクティブにする
                ActivateCharacterNumberIcon(nextIndex + 1);

                // スナップ
                characterBandSnapper.SnapTo(new Vector3(nextIndex * characterBandGrid.CellWidth, 0, 0), false, () =>
                {
                    // 左右のアロー表示 or 非表示
                    UpdateBandArrow(nextIndex);

                    // 矢印押下操作ガード処理終了
                    TouchGuardManager.Unguard(TouchGuardKey);
                });
            }
            else
            {
                // 矢印押下操作ガード処理終了
                TouchGuardManager.Unguard(TouchGuardKey);
            }
        }

        /// <summary>
        /// 右矢印タップ時の処理
        /// </summary>
        public void RightArrowClicked()
        {
            // 矢印押下操作ガード処理開始
            TouchGuardManager.Guard(TouchGuardKey);

            // At the last slot no snap starts, so the else branch must release the guard itself.
            if (GetCurrentSelectedBandIndex() < currentBanishmentTargetCharacterList.Count - 1)
            {
                // アクティブになっているアイコンをインアクティブにする
                InactivateCharacterNumberIcon(GetCurrentSelectedBandIndex() + 1);

                int nextIndex = GetCurrentSelectedBandIndex() + 1;

                // スナップ
                characterBandSnapper.SnapTo(new Vector3(nextIndex * characterBandGrid.CellWidth, 0, 0), false, () =>
                {
                    // 左右のアロー表示 or 非表示
                    UpdateBandArrow(nextIndex);

                    // 矢印押下操作ガード処理終了
                    TouchGuardManager.Unguard(TouchGuardKey);
                });

                // タップしたアイコンをアクティブにする
                ActivateCharacterNumberIcon(nextIndex + 1);
            }
            else
            {
                // 矢印押下操作ガード処理終了
                TouchGuardManager.Unguard(TouchGuardKey);
            }
        }

        #endregion

        /// <summary>
        /// バックボタンタッチ時処理
        /// </summary>
        public void BackButtonClicked()
        {
            SceneSwitcher.SwitchScene(Scenes.City);
        }
        

        /// <summary>
        /// 解雇キャラ候補をリフレッシュする
        /// </summary>
        public void InitializeCharacterCollection()
        {
            // Clear
            listedUserCharacterMap = new Dictionary<uint, BanishmentCharacterListGridContent>();

            // Create Grid Contents
            List<IScrollableGridContent> shiftableContents = new List<IScrollableGridContent>();
            // Every owned character is listed. Deck-set, favorite and protected characters are
            // kept but cannot be selected.
            List<UserCharacterModel> userCharacterModelList = new List<UserCharacterModel>(new UserCharacterBuilder().BuildAll());

            // Sets the owned count shown by UpdatePossessionCharacterNum, counting every character
            // built here.
            currentPossessionCharacterNum = userCharacterModelList.Count;

            // 解雇候補キャラのリセット
            currentBanishmentTargetCharacterList.Clear();

            var detector = new FavoriteCharacterDetectionModel();
            foreach (var userCharacterModel in userCharacterModelList)
            {
                var deckSet = banishmentModel.IsDeckSetCharacter(userCharacterModel);
                var favorite = detector.IsFavoriteCharacter(userCharacterModel);

                // The two timing delegates keep each item's alternating label and sprite in step
                // with the shared switchers.
                var content = new BanishmentCharacterListGridContent(resourceCache, userCharacterModel, deckSet, favorite, timeLine,
                                switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
                
                // A long tap opens the detail screen for any character, including deck-set and
                // favorite ones. Those characters have no other tap action.
                content.LongTapped += (tappedObj) =>
                {
                    DeALAudio.Instance.Play("CommonUISE", "Okay", null);
                    
                    //キャラクター詳細画面を表示する
                    var character = tappedObj.Character;

                    //オブジェクトの作成
                    var characterDetailObject = NGUITools.AddChild(uiRoot.gameObject, characterDetailPrefab);
                    var controller = characterDetailObject.GetComponent<CharacterDetailController>();
                    controller.IsUnloadTexture = true;
                    // Protection can be changed on the detail screen, so closing it re-reads the
                    // character and drops it from the targets if it is now protected.
                    controller.Closing += () =>
                        {
                            UpdateBanishmentTargetView(content);
                        };

                    
                    // 初期化
                    controller.Initialize(character, (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON);
                };

                // Only characters outside every deck and not marked favorite get a tap handler, so
                // the others can never become targets.
                if (!deckSet && !favorite)
                {
                    content.Tapped += (tappedObj) =>
                    {
                        var character = tappedObj.Character;

                        // A protected character ignores short taps even when it is eligible for
                        // selection.
                        if (!character.IsProtected) // Note: お気に入りは詳細画面への遷移のみ
                        {   
                            // 選択中？
                            if (tappedObj.SelectedIndex != null)
                            {
                                // バンディング中なら、解除する。
                                if (IsSnapping())
                                {
                                    return;
                                }
                                DeALAudio.Instance.Play("CommonUISE", "Cancel", null);
                                RemoveBanishmentTarget(character);
                            }
                            else
                            {
                                // バンディング中なら、解除する。
                                if (IsSnapping())
                                {
                                    return;
                                }
                                DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);
                                AddBanishmentTarget(character);
                            }
                        }
                    };
                }

                // Add and Remove look contents up by InstanceID, so a character must be listed
                // here before it can be targeted.
                listedUserCharacterMap[userCharacterModel.InstanceID] = content;
                shiftableContents.Add(content);
            }

            // Splits on whether the player owns any characters at all. The first branch prepares
            // the detail controllers and enables sorting.
            if (userCharacterModelList.Count > 0)
            {
                // 解雇キャラ候補がいる場合は、解雇キャラ候補数が０でも無い場合
                var dataEntry = new UserCharacterDataEntry(userCharacterModelList[0].CharacterID);
                var builder = new UserCharacterBuilder();
                var character = builder.BuildByUserCharacterData(dataEntry);

                character.IsProtected = true;

                // リストアイテムタッチ時の詳細エリアの初期化
                switchTimingCharacterController.IsOrganizedInDeck = true;
                var switchTimingCharacterControllerInitializer = switchTimingCharacterController.GetInitializer(
                    resourceCache,
                    character,
                    timeLine);
                // Stepping the enumerator with MoveNext runs the whole initializer in this frame.
                // Any yield inside it does not wait a frame.
                while(switchTimingCharacterControllerInitializer.MoveNext()) { }

                // リストアイテムタッチ時の詳細エリアの初期化
                var switchTimingDetailedCharacterControllerInitializer = switchTimingDetailedCharacterController.GetInitializer();
                while(switchTimingDetailedCharacterControllerInitializer.MoveNext()) { }

                // 解雇できるキャラクターがいない場合以外はオブジェクトの表示・非表示をする
                noExistsBanishableCharacterLabel.SetActive(false);

                // 能力値ソートボタンを有効にする
                var buttonSortType = sortTypeButton.GetComponent<UIButton>();
                buttonSortType.isEnabled = true;
            }
            else
            {
                // 解雇できるキャラが０の場合はメッセージを表示・ソートボタンを無効にする
                noExistsBanishableCharacterLabel.SetActive(true);
                var buttonSortType = sortTypeButton.GetComponent<UIButton>();
                buttonSortType.isEnabled = false;
            }

            // When a drag ends, cached thumbnails that are no longer shown are released.
            listItemGrid.onDragFinished += OnDragFinished;

            // Set contents
            listItemGrid.Contents = shiftableContents;

            //高速化されたらソートプロパティは画面が空ではない場合だけ反応ように修正
            //画面に何かしら情報がある場合のみソート
            SetSortType(currentSortType, currentOrder);

            // 解雇候補リスト更新
            UpdateCharacterDetailBand(new UserCharacterModel[] { }, 0);

            // 報酬計算
            RecalculateEarnMoney();

            //所持キャラ数に関する情報の更新
            this.UpdatePossessionCharacterNum();
        }


        /// <summary>
        /// 解雇キャラ候補をクリアする
        /// </summary>
        private void ClearCharacterCollection()
        {
            // Clear Reference
            listedUserCharacterMap = new Dictionary<uint, BanishmentCharacterListGridContent>();

            // Create Grid Contents
            List<IScrollableGridContent> shiftableContents = new List<IScrollableGridContent>();

            // Set contents
            listItemGrid.Contents = shiftableContents;

            // Note:高速化されたらソートプロパティは画面が空ではない場合だけ反応ように修正
            // 画面に何かしら情報がある場合のみソート
            SetSortType(currentSortType, currentOrder);

            // 解雇キャラ候補リストクリア
            UpdateCharacterDetailBand(new UserCharacterModel[] { }, 0);
        }



        /// <summary>
        /// 解雇キャラリスト更新
        /// </summary>
        private void UpdateBanishmentTargetView(BanishmentCharacterListGridContent content)
        {
            content.UpdateView();

            var character = content.Character;

            if (character != null && character.IsProtected)
            {
                RemoveBanishmentTarget(character, forceRemove: false);
            }
        }

        /// <summary>
        /// 解雇キャラリスト追加処理
        /// </summary>
        public void AddBanishmentTarget( UserCharacterModel target )
        {
            if (currentBanishmentTargetCharacterList.Count >= MAX_SELECTABLE_CHARACTER_NUM)
            {
                return;
            }
            // Throws if the character was not listed by InitializeCharacterCollection.
            BanishmentCharacterListGridContent content = listedUserCharacterMap[target.InstanceID];
            
            bool result = banishmentModel.AddTargetCharacter( target );
            if( result == false )
            {
                Debug.LogWarning( "Adding to banishment target list is failed." );
                return;
            }

            // 元々選択されていた番号を消しておく
            if (currentBanishmentTargetCharacterList.Count > 0)
            {
                int currentIndex = GetCurrentSelectedBandIndex();
                InactivateCharacterNumberIcon(currentIndex + 1);
            }

            // 追加キャラを選択中の状態にする
            currentBanishmentTargetCharacterList.Add( content );
            // Numbers start at 1, so the first target shows 1 and the tenth shows 10.
            content.SelectedIndex = currentBanishmentTargetCharacterList.Count;

            executeButton.GetComponent<UIButton>().isEnabled = true;

            // 解雇キャラ候補リスト更新
            UpdateCharacterDetailBand(banishmentModel.GetTargetCharacters(), currentBanishmentTargetCharacterList.Count - 1);

            // 追加した解雇キャラの番号マークを表示する
            GameObject numberObject = characterNumberMap[currentBanishmentTargetCharacterList.Count.ToString()].gameObject;
            NGUITools.SetActiveChildren(numberObject, true);

            // 追加したキャラクターアイコンをアクティブにする
            ActivateCharacterNumberIcon(currentBanishmentTargetCharacterList.Count);

            UpdateAlertSprite();

            // 売却額の表示
            this.arrow.gameObject.SetActive(true);
            this.earnMoneyLabel.gameObject.SetActive(true);

            //報酬計算
            RecalculateEarnMoney();
        }

        /// <summary>
        /// 解雇キャラクター削除
        /// </summary>
        /// <param name="target">対象キャラクター</param>
        /// <param name="forceRemove">強制削除するか判断するフラグ</param>
        public void RemoveBanishmentTarget(UserCharacterModel target, bool forceRemove = false)
        {
            if (!forceRemove && IsSnapping())
            {
                return;
            }

            // The focused index is read before the model changes, because afterwards the snapped
            // item may no longer be in the target array.
            int currentIndex = GetCurrentSelectedBandIndex();
            BanishmentCharacterListGridContent content = listedUserCharacterMap[target.InstanceID];
            
            // The model returns the removed character's former position, or a negative value when
            // it refuses. On refusal the screen is left unchanged.
            int deletedIndex = banishmentModel.RemoveTargetCharacter(content.Character);
            if (deletedIndex < 0)
            {
                Debug.LogWarning("Removing from banishment target list is failed.");
                return;
            }

            // The highest-numbered slot is hidden because the list shrinks by one and the rest are
            // renumbered. For example, removing #2 of 4 hides slot "4". This must be read before
            // Remove below.
            GameObject numberObject = characterNumberMap[currentBanishmentTargetCharacterList.Count.ToString()].gameObject;

            // 解除したキャラを表示中ならインアクティブにする
            InactivateCharacterNumberIcon(currentIndex + 1);

            // 解除したキャラの番号マークを非表示にする
            NGUITools.SetActiveChildren(numberObject, false);


            // メインコンテンツの表示更新
            content.SelectedIndex = null;

            currentBanishmentTargetCharacterList.Remove(content);

            // インデックスを削除したキャラクタの次の数字から1詰める
            for (int i = 0; i < currentBanishmentTargetCharacterList.Count; i++)
            {
                currentBanishmentTargetCharacterList[i].SelectedIndex = i + 1;
            }

            // 解除後のキャラ数が０ならば解雇ボタンを無効にする。
            if (currentBanishmentTargetCharacterList.Count == 0)
            {
                executeButton.GetComponent<UIButton>().isEnabled = false;
            }

            // 解除したキャラより左にいるキャラは位置が変わらない
            // 解除したキャラより右にいるキャラは左へ移動する
            if (currentIndex >= deletedIndex)
            {
                currentIndex = Mathf.Max(0, currentIndex - 1);
            }

            // 解雇キャラ候補リスト更新
            UpdateCharacterDetailBand(banishmentModel.GetTargetCharacters(), currentIndex);

            // 解除後も同じ番号のグループを表示しておく
            ActivateCharacterNumberIcon(currentIndex + 1);

            // 解除後に選択キャラが０ならば、売却額の表示を消す
            if (currentBanishmentTargetCharacterList.Count == 0)
            {
                this.arrow.gameObject.SetActive(false);
                this.earnMoneyLabel.gameObject.SetActive(false);
            }

            UpdateAlertSprite();

            // 解除後もキャラを解雇したときの額を表示しておく
            RecalculateEarnMoney();
        }

        /// <summary>
        /// 選択されているキャラに応じたアラートのスプライト更新
        /// </summary>
        private void UpdateAlertSprite()
        {
            // 選択してるキャラがいなければスプライトを表示する
            if (currentBanishmentTargetCharacterList.Count == 0)
            {
                // 黄白色マスク
                NGUITools.SetActive(maskForCharacterBandGrid, true);
                // 注意アイコン
                NGUITools.SetActive(alertSprite, true);
            }
            else
            {
                // 黄白色マスク
                NGUITools.SetActive(maskForCharacterBandGrid, false);
                // 注意アイコン
                NGUITools.SetActive(alertSprite, false);
            }
        }

        /// <summary>
        /// 並べ替えボタンをタップして実行される処理
        /// </summary>
        public void SortOrderButtonClicked()
        {
            GameObject sortDialogObj = NGUITools.AddChild(GetComponentInChildren<UIRoot>().gameObject, sortTypeDialogPrefab);
            var sortDialogController = sortDialogObj.GetComponent<UserCharacterSortTypeDialogController>();
            sortDialogController.SortTypeSelected += (SortType? sortType, Order? order) =>
            {
                if (sortType.HasValue)
                {
                    SetSortType(sortType.Value, order.Value);
                }
            };
            sortDialogController.Open(currentSortType, currentOrder, SortType.RecommendedBanishment);
        }

        /// <summary>
        /// 解雇ボタンをタップして実行される処理
        /// </summary>
        public void OnBanishmentButtonTapped()
        {
            List<UserCharacterModel> warningTargetCharacter = banishmentModel.GetWarningTargetCharacter();
            if (warningTargetCharacter.Count == 0)
            {
                // 警告する必要が無い場合は解雇する
                this.ExecuteBanishment();
            }
            else
            {
                // レアリティが異なる警告対象のキャラを一つずつ取り出し、条件に合わせて分ける
                var UpStarDialogTarget = warningTargetCharacter.FindAll(chara => chara.Rarity >= 3u);
                var UpLevelDialogTarget = warningTargetCharacter.FindAll(chara => chara.Rarity < 3u);

                // もしレアリティ3以上が0なら
                if (UpStarDialogTarget.Count == 0)
                {
                    // レアリティ2以下の警告を出す
                    confirmDialogC.Open();
                    confirmDialogC.SetCharacterList(resourceCache, UpStarDialogTarget, UpLevelDialogTarget);
                    return;
                }

                // もしレアリティ2以下が0なら
                if (UpLevelDialogTarget.Count == 0)
                {
                    // レアリティ3以上を警告する
                    confirmDialogD.Open();
                    confirmDialogD.SetCharacterList(resourceCache, UpStarDialogTarget, UpLevelDialogTarget);
                    return;
                }

                // レアリティ3以上が5体以下なら
                if (UpStarDialogTarget.Count <= 5)
                {
                    confirmDialogB.Open();
                    confirmDialogB.SetCharacterList(resourceCache, UpStarDialogTarget, UpLevelDialogTarget);
                    return;
                }

                //それ以外の場合
                confirmDialogA.Open();
                confirmDialogA.SetCharacterList(resourceCache, UpStarDialogTarget, UpLevelDialogTarget);
            }
        }


        /// <summary>
        /// 自動選択ボタンをタップして実行される処理
        /// </summary>
        public void OnAutoTargetSelectionButtonTapped()
        {
            // Clear selected character
            foreach (var target in banishmentModel.GetTargetCharacters())
            {
                // forceRemove lets the clearing go through even while the band is snapping.
                RemoveBanishmentTarget(target, forceRemove: true);
            }
            banishmentModel.ClearTargetCharacter();

            // コンポーネント取得
            AutoBanishment autoBanishment = gameObject.AddComponent<AutoBanishment>();

            // 自動選択設定ポップアップ表示
            var autoBanishmentConfigDialogPrefab = Resources.Load("Prefabs/CharacterBanishment/AutoBanishmentConfigDialog") as GameObject;
            var autoBanishmentConfigDialogObject = NGUITools.AddChild(uiRoot.gameObject, autoBanishmentConfigDialogPrefab);
            var autoBanishmentConfigDialog = autoBanishmentConfigDialogObject.GetComponent<AutoBanishmentConfigDialog>();
            // Brings the dialog to the front of the UI and turns on its WARFIELD background
            // filter.
            UIMisc.ToForefront(autoBanishmentConfigDialog.gameObject);

            // 背景フィルタ
            autoBanishmentConfigDialog.BackgroundColorFilter.BgColorFilterActive = true;
            autoBanishmentConfigDialog.BackgroundColorFilter.BgColorFilterType = BackgroundColorFilter.BgFilterType.WARFIELD;

            // 初期化
            autoBanishmentConfigDialog.Initialize(
                autoBanishment,
                () =>
                {
                    // NOTE:ルートスクリプトとはイベントを切り離して引数渡しにする
                    this.ProcessPostBanishment(ModelFacade.Get<UserModel>().Money);
                }
            );
        }

        #region 各ボタン押下時ボタン押下判定
        /// <summary>
        /// 現在所持している解雇対象キャラが最大数かを返す
        /// </summary>
        /// <returns>true:最大数の時・false:最大数でない</returns>
        private bool IsCharacterFullySelected()
        {
            return currentBanishmentTargetCharacterList.Count >= MAX_SELECTABLE_CHARACTER_NUM;
        }

        /// <summary>
        /// 対象キャラクターが選択したキャラクターに含まれるか
        /// </summary>
        /// <param name="gridCharacter"></param>
        /// <returns></returns>
        private bool ExistsCharacterSelected(BanishmentCharacterListGridContent gridCharacter)
        {
            if (gridCharacter != null)
            {
                BanishmentCharacterListGridContent targetCharacter = currentBanishmentTargetCharacterList.Find(content => content == gridCharacter);
                if (targetCharacter != null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region 自動選択
        /// <summary>
        /// 自動解雇スイッチ切り替えボタンのスプライトを変更するかどうか
        /// </summary>
        /// <returns></returns>
        private bool ShouldToggleAutoTargetButtonSprite()
        {
            var config = new AutoBanishmentConfig();
            // ON に戻して戻ってきた時
            if (config.EnableAutoBanishment && !this.isAutoTargetOn)
            {
                return true;
            }
            // OFF に戻して戻ってきた時
            else if (!config.EnableAutoBanishment && this.isAutoTargetOn)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// 自動解雇スイッチ切り替えボタンのスプライトを切り替える
        /// </summary>
        private void ToggleAutoTargetButtonSprite()
        {
            this.isAutoTargetOn = !this.isAutoTargetOn;
            if (this.isAutoTargetOn)
            {
                this.autoTargetButtonSprite.spriteName = this.autoTargetOnButtonSpriteName;
            }
            else
            {
                this.autoTargetButtonSprite.spriteName = this.autoTargetOffButtonSpriteName;
            }
        }


        /// <summary>
        /// 自動解雇スイッチ切り替えボタンを移動する。
        /// </summary>
        /// <param name="targetPosition">対象の位置</param>
        /// <param name="callback">アニメーションの完了後に呼ばれるデリゲート</param>
        private void MoveAutoTargetButton(Vector3 targetPosition, Action callback = null)
        {
            Action oncomplete = () => {
                if (callback != null)
                {
                    callback();
                }
            };

            iTween.MoveTo(autoTargetButton, iTween.Hash(
                "position", targetPosition,
                "islocal", true,
                "easeType", "linear",
                "time", 0.5f,
                "oncomplete", oncomplete));
        }
        #endregion


        #region 解雇実行部
        /// <summary>
        /// 解雇実行
        /// </summary>
        public void ExecuteBanishment()
        {
            // キャラクター一覧をクリアしておく
            // サーバと通信中に間違った操作が出来ないようにする(すぐ直るけど)
            ClearCharacterCollection();

            // サーバで解雇可能なキャラクターのみが追加された解雇リストで通信
            ////Note:ルート側で実質上独立した処理を行うようになった時に、
            ////　　モデル側で切り離しを行う
            var result = banishmentModel.Banish();
            // A null result leaves nothing changed, so the list is rebuilt from player data and
            // the routine ends.
            if (result == null)
            {
                // 解雇対象キャラがいるのに null が帰ってくる場合はスルーしないようにする
                InitializeCharacterCollection();
                return;
            }

            // 解雇処理中のままでは、グリッドとの整合性が取れないので。
            currentBanishmentTargetCharacterList.Clear();


            DeALAudio.Instance.Play("CityUISE", "RetrieveMoney", null);
            alertBanishment.SetActive(true);

            // ログを出力する
            foreach(System.Collections.Hashtable itemLog in result.useItemLogs) {
                var log = new UseItemLog(itemLog);
                log.Send();

            }
            var getLog = new GetItemLog(result.getItemLog);
            getLog.Send();

            // Refreshes the stored player data so the rebuild that follows reads the
            // post-dismissal characters and money.
            HeapManager.UpdateDirtyDao();

            ProcessPostBanishment(result.AfterMoney);
        }

        /// <summary>
        /// 解雇実行後処理の開始
        /// </summary>
        /// <param name="afterMoney">解雇後の所持金情報</param>
        private void ProcessPostBanishment(int afterMoney)
        {
            StartCoroutine(ProcessPostBanishmentRoutine(afterMoney));
        }

        /// <summary>
        /// 解雇実行後処理
        /// </summary>
        /// <param name="afterMoney">解雇後の所持金情報</param>
        private IEnumerator ProcessPostBanishmentRoutine(int afterMoney)
        {
            // 繰り返し押されると不味いのでガードをかけておく
            string touchGuardKey = "ProcessPostBanishment";
            TouchGuardManager.Guard(touchGuardKey);

            //　フェード時間を設定
            var duration = 8.0f/60.0f;

            //　フェード開始フラグ
            var fading = true;

            //　フェードアウト
            var fadeout = TweenAlpha.Begin(thumbnailGrid, duration, 0);
            // The list is rebuilt only once it is fully transparent. Clearing the flag lets the
            // wait loop below move on.
            fadeout.SetOnFinished(() =>
            {
                //　キャラクター一覧再表示
                InitializeCharacterCollection();

                //　アニメ終了
                fading = false;
            });

            // 所持金表示のアニメーション
            ShowMoneyStatusAnimation(afterMoney);

            // 選択キャラ数ブロックをクリアする
            InitializeCharacterNumbers();

            // 解雇ボタンの有効を無効に変更する
            if (currentBanishmentTargetCharacterList.Count == 0)
            {
                executeButton.GetComponent<UIButton>().isEnabled = false;
            }

            // オートターゲットボタンのスプライトが切り替わっている場合は切り替える
            if (this.ShouldToggleAutoTargetButtonSprite())
            {
                this.ToggleAutoTargetButtonSprite();
            }

            //　アニメーション終了を待つ
            while (fading) { yield return null; }
            
            // The flag is reused for the fade-in, so it is set back before that tween starts.
            fading = true;

            //　フェードイン
            var fadein = TweenAlpha.Begin(thumbnailGrid, duration, 1);
            fadein.SetOnFinished(() =>
            {
                //　アニメ終了
                fading = false;
            });

            //　アニメーション終了を待つ
            while (fading) { yield return null; }

            // ガード解除
            TouchGuardManager.Unguard(touchGuardKey);
            
            yield break;
        }

        /// <summary>
        /// 解雇後の所持金表示のアニメーション
        /// </summary>
        /// <param name="afterMoney">解雇後の所持金情報</param>
        private void ShowMoneyStatusAnimation(int afterMoney)
        {
            // 売却額の表示を消す ※アニメ無し
            arrow.gameObject.SetActive(false);
            earnMoneyLabel.gameObject.SetActive(false);

            // 金額を少しずつ増やすアニメーション
            if (moneyLabel.Value < afterMoney)
            {
                // ※金額が増えた時だけ、以下2つのアニメーションを行う
                if (moneySprite != null)
                {
                    // スプライト点滅
                    moneySprite.Glow();
                }

                if (moneyParent != null)
                {
                    // ルート拡大
                    moneyParent.Zoom();
                }
            }
            // RecalculateEarnMoney set the label to the pre-dismissal money, so this moves it from
            // the old amount to the new one.
            moneyLabel.SetValue(afterMoney);
        }
        #endregion

        #region 独自メソッド

        /// <summary>
        /// ソートタイプから、Propertiesを返す。
        /// </summary>
        /// <param name="sortType"></param>
        /// <returns></returns>
        private UserCharacterModel.Properties GetPropertyForSortType(SortType sortType)
        {
            switch (sortType)
            {
                case SortType.Date:
                    return UserCharacterModel.Properties.CreatedAt;
                case SortType.Rarity:
                    return UserCharacterModel.Properties.Rarity;
                case SortType.Life:
                    return UserCharacterModel.Properties.Life;
                case SortType.Defense:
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
                    {
                        return UserCharacterModel.Properties.CharacterLevel;
                    }
            }
        }

        /// <summary>
        /// 報酬額再計算(解雇候補変更時や、解雇候補再表示時）
        /// </summary>
        private void RecalculateEarnMoney()
        {
            var userModel = ModelFacade.Get<UserModel>();
            var currentMoney = userModel.Money;
            var destinationMoney = currentMoney + banishmentModel.ExpectedEarnMoney;

            // Update Views
            var maxMoney = (int)InventoryModel.Money().MaxCount;

            if (destinationMoney >= maxMoney)
            {
                destinationMoney = maxMoney;
            }
            // 所持金の取得
            currentMoneyLabel.text = currentMoney.ToString() ;
            earnMoneyLabel.text = destinationMoney.ToString();
            //とりあえず保有金額を一時的に変更しておく ※解雇処理終了後に本当の値が来るのでカウントアップはしない。※ここは少し見にくい
            moneyLabel.SetValueWithoutAnimation(currentMoney);
        }


        /// <summary>
        /// 所持キャラ数表示更新
        /// </summary>
        private void UpdatePossessionCharacterNum()
        {
            int userCharaNum = ModelFacade.Get<UserModel>().CharacterNum;
            string currentCharacterNum = currentPossessionCharacterNum.ToString();
            //  所持キャラがキャラクター所持数を超えた場合は赤表示
            if (currentPossessionCharacterNum > userCharaNum)
            {
                currentCharacterNum = "[FF0000]" + currentCharacterNum + "[-]";
            }
            //所持キャラ数の更新
            characterPossessionNumLabel.text = currentCharacterNum + "/" + userCharaNum;
        }
        /// <summary>
        /// 解雇候補リスト更新
        /// </summary>
        /// <param name="banishmentTargetCharacters">解雇対象になっているキャラクター</param>
        /// <param name="nextSelectIndex">選択後の位置</param>
        private void UpdateCharacterDetailBand(UserCharacterModel[] banishmentTargetCharacters, int nextSelectIndex)
        {
            // 解雇候補リストの各要素作成
            List<IScrollableGridContent> detailBandGridContents = new List<IScrollableGridContent>();
            int selectedIndex = 1;
            foreach (UserCharacterModel target in banishmentTargetCharacters)
            {
                // 除外ボタン押下で呼び出される関数
                Action<UserCharacterModel> removeCallback = (removedTarget) =>
                {
                    if (IsSnapping())
                    {
                        return;
                    }
                    DeALAudio.Instance.Play("CommonUISE", "Cancel", null);
                    RemoveBanishmentTarget(removedTarget, forceRemove: false);
                };
                // Post-increment numbers the items 1, 2, 3 in the order the model returns them.
                // Each item reads the shared trait display state through the lambda.
                var content = new CharacterDetailBandGridContent(resourceCache, target, selectedIndex++, removeCallback,
                            switchTimingSprite.GetTimingInfo, () => this.currentTraitDisplayState, this.OnChangeTraitDisplayState);
                detailBandGridContents.Add(content);
            }

            //解雇対象リストのグリッドにキャラの設定を行う
            this.characterBandGrid.Contents = detailBandGridContents;

            // Layout runs immediately so CellWidth-based snapping below uses the new positions.
            characterBandGrid.UpdateContentsImmediately();
            characterBandScrollView.ResetPosition();

            // 選択ボタンを切り替えた時に選択位置を調整する
            if (banishmentTargetCharacters.Length > 0)
            {
                // The snap is skipped for an empty band because there is no item to land on.
                characterBandSnapper.SnapTo(new Vector3(nextSelectIndex * characterBandGrid.CellWidth, 0, 0), true);
            }
            characterBandScrollView.UpdatePosition();
            // StartCoroutine runs HideAlertBanishment up to its first yield right away, so it sees
            // the selection count as it is now.
            StartCoroutine(this.HideAlertBanishment());

            // 左右のアローボタン表示切り替え
            UpdateBandArrow(nextSelectIndex);
        }

        /// <summary>
        /// 解雇キャラクター表示スロットの表示状態を取得する
        /// </summary>
        private TraitDisplayState GetCurrentTraitDisplayState()
        {
            return this.currentTraitDisplayState;
        }


        /// <summary>
        /// 解雇キャラクター表示スロットの表示状態変更
        /// </summary>
        /// <param name="newTraitDisplayState"></param>
        private void OnChangeTraitDisplayState(TraitDisplayState newTraitDisplayState)
        {
            this.currentTraitDisplayState = newTraitDisplayState;

            var controllers = this.characterBandGrid.transform.GetComponentsInChildren<CharacterStatusController>();
            foreach (var controller in controllers)
            {
                controller.SetTraitDisplayState(this.currentTraitDisplayState);
            }
        }


        /// <summary>
        /// 解雇を催促するアニメーションを止める
        /// </summary>
        private IEnumerator HideAlertBanishment()
        {
            TouchGuardManager.Guard(TouchGuardKey);

            alertBanishment.SetActive(false);

            // 選択キャラ数が０ならアニメーションを再生する
            if (currentBanishmentTargetCharacterList.Count == 0 && !maskForCharacterBandGrid.activeSelf)
            {
                NGUITools.SetActive(maskForCharacterBandGrid, true);
                NGUITools.SetActive(alertSprite, true);

                var animMask = maskForCharacterBandGrid.GetComponent<Animation>();
                var animSprite = alertSprite.GetComponent<Animation>();
                animMask.Play("Fadein");
                animSprite.Play("Fadein");

                // アニメーション再生終了まで待つ
                while (animMask.isPlaying || animSprite.isPlaying)
                {
                    // Polls each frame until both Fadein animations stop, then releases the guard.
                    yield return 0;
                }
            }

            TouchGuardManager.Unguard(TouchGuardKey);
        }

        /// <summary>
        /// スロットのソート順設定
        /// </summary>
        /// <param name="sortType">ソート方法</param>
        /// <param name="order">昇降順</param>
        private void SetSortType(SortType sortType, Order order)
        {
            currentSortType = sortType;
            currentOrder = order;

            listItemGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);

            // Not empty
            if (listedUserCharacterMap == null || listedUserCharacterMap.Count <= 0)
            {
                return;
            }

            // Sort
            var m = Time.realtimeSinceStartup;
            listItemGrid.Sort();
            characterComparer.LastComparer = listItemGrid.Comparer;
            Debug.Log(string.Format("Consumed {0:F4}msec for sort", (Time.realtimeSinceStartup - m) * 1000));

            // The sort key also decides which stat each list item and the detail controller show.
            var property = GetPropertyForSortType(sortType);
            switchTimingDetailedCharacterController.DetailLabelTarget = property;
            switchTimingDetailedCharacterController.SyncDetailLabelTiming();

            foreach (var gridContent in listedUserCharacterMap.Values)
            {
                gridContent.SetDetailLabelTarget(property);
            }
        }

        /// <summary>
        /// 現在の解雇対象キャラ位置を返す
        /// </summary>
        /// <returns>現在の解雇対象キャラ位置</returns>
        private int GetCurrentSelectedBandIndex()
        {
            UIRect currentTarget = characterBandSnapper.CurrentSnapTarget;
            if (currentTarget != null)
            {
                UserCharacterModel character = currentTarget.GetComponent<CharacterDetailBandItemController>().UserCharacter;
                int targetIndex = Array.IndexOf(banishmentModel.GetTargetCharacters(), character);
                return targetIndex;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// 解雇候補リストの左右アローの表示を更新する
        /// </summary>
        /// <param name="currentIndex">左右アローの表示を更新する際に参考となる現在の解雇候補リスト位置</param>
        private void UpdateBandArrow(int currentIndex)
        {
            var banishmentTargetLength = banishmentModel.GetTargetCharacters().Length;

            if (banishmentTargetLength <= 1 || currentIndex == 0)
            {
                characterBandLeftArrow.gameObject.SetActive(false);
            }
            else
            {
                characterBandLeftArrow.gameObject.SetActive(true);
            }

            if (banishmentTargetLength <= 1 || currentIndex == banishmentTargetLength - 1)
            {
                characterBandRightArrow.gameObject.SetActive(false);
            }
            else
            {
                characterBandRightArrow.gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// 全ての解雇対象キャラ番号のアイコンを非アクティブにする
        /// </summary>
        private void InactivateAllCharacterNumberIcon()
        {
            foreach (Transform transform in characterNumberMap.Values)
            {
                UIButton button = transform.FindChild("Icon").GetComponent<UIButton>();

                // ボタンの状態をNomalになるようにする
                //Note:ボタンの状態による表示切り替えは、手動に切り替える。
                button.SetState(UIButtonColor.State.Normal, true);

                // NGUI・ボタン操作を有効にする
                button.isEnabled = true;
            }
        }

        /// <summary>
        /// 引数で指定した番号に対応する解雇対象キャラ数アイコンをアクティブ状態にする
        /// <para>アイコンは他のアイコンの非アクティブ状態処理も行い記述している</para>
        /// </summary>
        /// <param name="number">アクティブにする解雇対象キャラ数アイコン</param>
        private void ActivateCharacterNumberIcon(int number)
        {
            if (characterNumberMap.ContainsKey(number.ToString()))
            {
                // 他のアイコンを非アクティブにする
                InactivateAllCharacterNumberIcon();

                // 引数番号に対応するアイコンのボタン
                UIButton button = characterNumberMap[number.ToString()].FindChild("Icon").GetComponent<UIButton>();

                // ボタンの状態をPressedになるようにする
                //Note:ボタンの状態による表示切り替えは、手動に切り替える。
                button.SetState(UIButtonColor.State.Pressed, true);

                // NGUI・ボタン操作を無効にする
                button.isEnabled = false;
            }
        }


        /// <summary>
        /// 引数で指定した番号に対応する解雇対象キャラ数アイコンを非アクティブ状態にする
        /// </summary>
        /// <param name="number">非アクティブにする解雇対象キャラ数アイコン</param>
        private void InactivateCharacterNumberIcon(int number)
        {
            if (characterNumberMap.ContainsKey(number.ToString()))
            {
                UIButton button = characterNumberMap[number.ToString()].FindChild("Icon").GetComponent<UIButton>();

                // ボタンの状態をNomalになるようにする
                //Note:ボタンの状態による表示切り替えは、手動に切り替える。
                button.SetState(UIButtonColor.State.Normal, true);

                // NGUI・ボタン操作を有効にする
                button.isEnabled = true;
            }
        }

        /// <summary>
        /// 解雇対象キャラ数アイコンを全て非表示にする
        /// </summary>
        private void InitializeCharacterNumbers()
        {
            // アイコンを全て非表示にする
            foreach (string key in characterNumberMap.Keys)
            {
                Transform number = characterNumberMap[key];
                UIButton button = number.FindChild("Icon").GetComponent<UIButton>();

                // ボタンがPressed状態でスケールがちょっと大きいのでデフォルトに戻す
                //Note:ボタンの状態による表示切り替えは、手動に切り替える。
                button.SetState(UIButtonColor.State.Normal, true);

                NGUITools.SetActive(button.gameObject, false);
            }
        }
        
        /// <summary>
        /// 不要になったリソースをキャッシュから捨てる
        /// </summary>
        private void OnDragFinished()
        {
            UnloadUnusedResources();
        }

        /// <summary>
        /// 不要リソースのアンロード処理
        /// </summary>
        private void UnloadUnusedResources()
        {
            // 表示中携帯キャラのIDリスト
            IList<uint> displayingCharacterIds = new List<uint>();

            // The cast assumes every shown content is a BanishmentCharacterListGridContent, which
            // holds for contents built by InitializeCharacterCollection.
            foreach (BanishmentCharacterListGridContent content in listItemGrid.ShownContents)
            {
                displayingCharacterIds.Add(content.Character.CharacterID);
            }

            // サムネイル、サムネイルマスクのパスの切り出し
            IList<string> displayingThumbnailPaths = new List<string>();
            foreach (uint characterId in displayingCharacterIds)
            {
                displayingThumbnailPaths.Add(Path.Character.Thumbnail(characterId));
                displayingThumbnailPaths.Add(Path.Character.ThumbnailMask(characterId));
            }

            // 読み込まれているリソースパスリストを探索、不要そうな奴をリストアップする
            IList<string> unloadPaths = new List<string>();

            foreach (string path in resourceCache.CachedResourceList)
            {
                // 不要ならアンロードリストへ追加
                if (displayingThumbnailPaths.IndexOf(path) < 0 && path.StartsWith("Textures/Character/Thumbnails"))
                {
                    unloadPaths.Add(path);
                }
            }

            // 不要リストのリソースを破棄する
            foreach (string path in unloadPaths)
            {
                Debug.Log(string.Format("unloading unused asset: {0}", path));
                CachedResourceManager.Instance.DisposeResource(path);
            }
        }
        #endregion
    }
}
