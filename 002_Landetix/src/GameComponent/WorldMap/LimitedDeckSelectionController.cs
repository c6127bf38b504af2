/*
 * Deck-selection screen for limited war fields, built on DeckSelectionBaseController. Initialize
 * wires the shared views, loads the limited deck, and builds an AutoDeckModel under the theme's
 * limits. It auto-organizes when the stored war field differs or the deck breaks the rarity limit,
 * then runs the deck view initializer behind a touch guard. State changes enable or fade out the
 * auto button and depth buttons. The helper-list and war-field buttons first ask
 * LimitedWarFieldGateKeeperFacade whether the deck may enter, and switch to AbortAlertView
 * otherwise. Transitions that tween alpha guard touches while the tween runs.
 */
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.ChallengeWarField;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.WarField;
using Landetix.GameComponent.WorldMap.EnemyUnitsDetail;
using Landetix.GameComponent.WorldMap.RewardDetail;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Deck;
using Landetix.Model.WorldMap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap
{
    /// <summary>
    /// 制限付きデッキ選択コントローラ
    /// </summary>
    public class LimitedDeckSelectionController : DeckSelectionBaseController
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public override event Action InitializeDeckDone = () => { };
        public override event Action TapAutoDeckOrganizeButton = () => { };
        /// <summary>
        /// 制限条件コントローラがアタッチされているプレハブオブジェクト
        /// </summary>
        [SerializeField]
        GameObject limitedDeckConditionPrefab;

        /// <summary>
        /// 自動編成ボタンのコンポーネント
        /// </summary>
        [SerializeField]
        UIButton autoDeckButton;

        /// <summary>
        /// DepthButtonをすべて内包するオブジェクト
        /// </summary>
        [SerializeField]
        GameObject depthButtonRoot;

        /// <summary>
        /// 制限付デッキ編成ロジック取得
        /// </summary>
        /// <value>The limited deck select controller.</value>
        public LimitedDeckSelectController LimitedDeckSelectController
        {
            // Set in Initialize from the passed controller, and members that use it rely on
            // Initialize having run.
            get;
            private set;
        }

        /// <summary>
        /// 制限付の条件UIコントローラを取得
        /// </summary>
        /// <value>The limited deck condition controller.</value>
        public LimitedDeckConditionController LimitedDeckConditionController
        {
            // Taken from the serialized condition prefab in OnInitialize.
            get;
            private set;
        }

        /// <summary>
        /// 制限付のキャンセル処理取得
        /// </summary>
        /// <value>The limited war field gate keeper facade.</value>
        public LimitedWarFieldGateKeeperFacade LimitedWarFieldGateKeeperFacade
        {
            // Assigned in CanLimitedWarFieldGateKeeperAbort from this object's own component, and
            // set back to null in OnBackButtonTapped after its UI is disposed.
            get;
            private set;
        }

        /// <summary>
        /// ユーザーモデルの取得
        /// </summary>
        /// <value>The user model.</value>
        public UserModel UserModel
        {
            get;
            private set;
        }

        /// <summary>
        /// 自動編成モデルの取得
        /// </summary>
        /// <value>The auto deck model.</value>
        public AutoDeckModel AutoDeckModel
        {
            get;
            private set;
        }

        /// <summary>
        /// ワールドマップ用のモデル取得
        /// </summary>
        /// <value>The limited war field theme model.</value>
        public LimitedWarFieldThemeModel LimitedWarFieldThemeModel
        {
            // Not stored here but read from the view model on every access, so it follows whatever
            // deckSelectionViewModel holds.
            get { return this.deckSelectionViewModel.LimitedWarFieldThemeModel; }
        }

        public GameObject LimitedDeckSelectControllerGO
        {
            get
            {
                // Valid only after Initialize has set LimitedDeckSelectController.
                return LimitedDeckSelectController.gameObject;
            }
        }

        public override void Initialize(
            CachedResourceManager cachedResourceManager,
            DeckSelectionViewModel deckSelectionViewModel,
            RewardDetailController rewardDetailController,
            EnemyUnitsDetailController enemyUnitsDetailController,
            HelperListView helperListView,
            HelperListViewCondition helperListViewCondition,
            DeckConfirmationView deckConfirmationView,
            LimitedDeckSelectController limitedDeckSelectController,
            byte? deckID = default(byte?))
        {
            HistoryManager.PushBackableElem(this);

            this.resourceCache = cachedResourceManager.ResourceCache;
            this.deckSelectionViewModel = deckSelectionViewModel;
            this.rewardDetailController = rewardDetailController;
            this.enemyUnitsDetailController = enemyUnitsDetailController;
            this.helperListView = helperListView;
            this.helperListViewCondition = helperListViewCondition;
            this.deckConfirmationView = deckConfirmationView;
            this.LimitedDeckSelectController = limitedDeckSelectController;

            // The same list of deck-allowed user characters feeds both the theme's extra-feature
            // build and the AutoDeckModel.
            var userCharacterModels = new UserCharacterBuilder().BuildAllAllowedInDeck();

            // ExtraFeatureBuild runs as a coroutine, so the code after this line may run before it
            // finishes.
            StartCoroutine(LimitedWarFieldThemeModel.ExtraFeatureBuild(userCharacterModels));
            // The limited war field always uses the fixed deck ID DeckConst.LimitedWarFieldDeckId,
            // and the deck is rebuilt from that ID again later where needed.
            var deck = new UserDeckModelBuilder().BuildByID(DeckConst.LimitedWarFieldDeckId);

            this.UserModel = ModelFacade.Get<UserModel>();

            // The auto-organizer gets the user's DeckCostMax as its cost cap, together with the
            // theme model.
            this.AutoDeckModel = 
                new AutoDeckModel(
                    deck, 
                    userCharacterModels, 
                    this.LimitedWarFieldThemeModel, 
                    this.UserModel.DeckCostMax);

            // Auto-organizes when no limited war field is stored (ID 0), when the stored ID
            // differs from the current war field, or when the deck is over the theme's total
            // rarity limit. For example, stored 0 means organize, while stored 5 on war field 5
            // with a deck within limits keeps the deck.
            if (
                this.UserModel.LimitedWarFieldID == 0
                || this.UserModel.LimitedWarFieldID != this.deckSelectionViewModel.WarFieldModel.ID
                || this.LimitedWarFieldThemeModel.IsGetCurrentDeckTotalRarityLimitOver(deck))
            {
                StartCoroutine(this.AutoDeckModel.limitedAutoOrganize());
            }

            // Records the current war field as the user's limited war field in the first two
            // cases, after the organize check above has already read the old value.
            if (
                this.UserModel.LimitedWarFieldID == 0
                || this.UserModel.LimitedWarFieldID != this.deckSelectionViewModel.WarFieldModel.ID)
            {
                this.UserModel.LimitedWarFieldID = this.deckSelectionViewModel.WarFieldModel.ID;
            }
            // Deck confirmation and the deck select controller both route character detail
            // requests to OnCharacterDetailRequested.
            this.deckConfirmationView.CharacterDetailRequested += OnCharacterDetailRequested;
            this.LimitedDeckSelectController.SnappedToDeck += OnSnappedToDeck;
            this.LimitedDeckSelectController.CharacterDetailRequested += OnCharacterDetailRequested;
            this.LimitedDeckSelectController.CharacterTapped += this.ChildDeckCharacterTapped;
            // The initializer is only created here, and it starts below, after the touch guard is
            // set and the depth buttons are turned off.
            var initializer = this.LimitedDeckSelectController.GetInitializer(
                cachedResourceManager.ResourceCache,
                deckSelectionViewModel,
                deck,
                this.UserModel,
                null);

            // The completion callback below lifts this guard with the same key string.
            TouchGuardManager.Guard("LimitedDeckSelectController.InitializeDeck");

            // ダイアログ表示中は、メニュー等を無効にする
            if (this.depthButtonRoot != default(GameObject))
            {
                NGUITools.SetActive(this.depthButtonRoot, false);
            }

            // Boost parameters are read from the select controller only after its initializer has
            // finished, and the deck view is then redrawn with them.
            CoroutineManager.Instance.StartCoroutine(initializer,
                () =>
                {
                    this.InitializeDeckDone();

                    TouchGuardManager.Unguard("LimitedDeckSelectController.InitializeDeck");
                    this.AutoDeckModel.UpdateBoostParams(this.LimitedDeckSelectController.GetCharacterBoostModel());
                    this.LimitedDeckSelectController.UpdateDeckView();

                    if (this.depthButtonRoot != default(GameObject))
                    {
                        NGUITools.SetActive(this.depthButtonRoot, true);
                    }
                });

            // OnInitialize runs right after the initializer is started, not after it completes.
            this.OnInitialize();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Limited decks hide the deck name control.
            NGUITools.SetActive(deckNameController.gameObject, false);
            // GetComponent is called on the serialized prefab reference, so the condition
            // controller is read from that object, not instantiated.
            this.LimitedDeckConditionController = this.limitedDeckConditionPrefab.GetComponent<LimitedDeckConditionController>();
            this.LimitedDeckConditionController.Initialize(this.deckSelectionViewModel);
        }

        protected override void InitializeDeckConfirmationView()
        {
            this.deckConfirmationView.gameObject.SetActive(true);
            // The cap defaults to the user's DeckCostMax cast to uint and is replaced by the
            // theme's cost limit when one exists. For example, DeckCostMax 120 with a theme limit
            // of 80 gives 80, and no theme limit gives 120.
            var uintDeckCostMax = (uint)this.UserModel.DeckCostMax;

            if (this.LimitedWarFieldThemeModel.GetDeckCostLimit().HasValue)
            {
                uintDeckCostMax = this.LimitedWarFieldThemeModel.GetDeckCostLimit().Value;
            }
            // The deck is rebuilt from the limited deck ID here instead of being reused from
            // Initialize.
            var deck = new UserDeckModelBuilder().BuildByID(DeckConst.LimitedWarFieldDeckId);

            var initializer = this.deckConfirmationView.GetInitializer(
                this.resourceCache,
                deck,
                uintDeckCostMax,
                this.helperListViewCondition,
                this.LimitedWarFieldThemeModel.GetDeckRarityCostLimit());

            // Touches are blocked until the confirmation view's initializer finishes, and the
            // callback then lifts the guard, refreshes boost parameters and shows the view.
            TouchGuardManager.Guard("LimitedDeckSelectController.InitializeDeckConfirmationView");
            CoroutineManager.Instance.StartCoroutine(initializer,
                () =>
                {
                    TouchGuardManager.Unguard("LimitedDeckSelectController.InitializeDeckConfirmationView");
                    this.AutoDeckModel.UpdateBoostParams(this.deckConfirmationView.GetCharacterBoostModel());
                    this.deckConfirmationView.UpdateDeckView();
                    this.deckConfirmationView.Show();
                });
        }

        // 制限付用に値を変更
        protected override void OnChangeState()
        {
            base.OnChangeState();
            // DeckSelectionView re-enables the auto button and fades the depth buttons in, and
            // every other listed state disables the button and fades them out. Any state not
            // listed throws.
            switch (CurrentState)
            {
                case DeckSelectionState.DeckSelectionView:
                    this.autoDeckButton.isEnabled = true;
                    StartCoroutine(SetEnableDeckSelectionUI());
                    UpdateCostLabel();
                    break;
                case DeckSelectionState.EnemyDetailView:
                case DeckSelectionState.RewardsDetailView:
                case DeckSelectionState.HelperListView:
                case DeckSelectionState.DeckConfirmationView:
                case DeckSelectionState.AbortAlertView:
                    this.autoDeckButton.isEnabled = false;
                    StartCoroutine(SetDisableDeckSelectionUI());
                    break;
                default:
                    throw new Exception("State is invalid:" + CurrentState);
            }
        }

        private void UpdateCostLabel()
        {
            if (LimitedDeckSelectController == null && !LimitedWarFieldThemeModel.HasEnterConditionType(EnterConditionType.CostLimit))
            {
                return;
            }
            LimitedDeckSelectController.UpdateCostLabel();
        }

        public override void OnDetailButtonTapped()
        {
            // The tap is ignored while the select controller is snapping, and otherwise the detail
            // toggle is switched off.
            if (!LimitedDeckSelectController.IsSnapping)
            {
                detailToggleButton.GetComponent<UIToggleButtonController>().On = false;
            }
        }

        protected override IEnumerator GetDisplayEnumerator(Action callback)
        {
            TouchGuardManager.Guard("LimitedDeckSelectionController.Display");
            // Fades fadeInObject in over 0.5 seconds, and both the optional callback and the
            // unguard run when the tween finishes, the callback first because it is added first.
            TweenAlpha tween = TweenAlpha.Begin(this.fadeInObject, 0.5f, 1f);

            if (callback != null)
            {
                tween.AddOnFinished(() =>
                {
                    callback();
                });
            }

            // アニメーション終了時にガードを解除
            tween.AddOnFinished(() =>
            {
                TouchGuardManager.Unguard("LimitedDeckSelectionController.Display");
            });
            if (this.LimitedDeckSelectController != default(LimitedDeckSelectController))
            {
                // The select controller is told to display at the start of the tween, not at its
                // end.
                this.LimitedDeckSelectController.Display();
            }

            // Yields one frame and ends without waiting for the tween.
            yield return null;
        }

        protected override IEnumerator GetHideEnumerator(Action callback)
        {
            TouchGuardManager.Guard("LimitedDeckSelectionController.Hide");
            // Hide fades this whole object out over 0.3 seconds, faster than the 0.5-second
            // display fade.
            TweenAlpha tween = TweenAlpha.Begin(base.gameObject, 0.3f, 0f);

            if (callback != null)
            {
                tween.AddOnFinished(() =>
                {
                    callback();
                });
            }

            // アニメーション終了時にガードを解除
            tween.AddOnFinished(() =>
            {
                TouchGuardManager.Unguard("LimitedDeckSelectionController.Hide");
            });
            if (this.LimitedDeckSelectController != default(LimitedDeckSelectController))
            {
                this.LimitedDeckSelectController.Hide();
            }


            // The back button is hidden at once, before the fade completes.
            this.backButton.gameObject.SetActive(false);
            yield return null;
        }

        protected override IEnumerator SetDisableDeckSelectionParts()
        {
            // Fades the select controller and condition object to 0.01 alpha, then waits
            // AnimDuration plus 0.01 seconds with touches guarded. It deactivates only the select
            // controller object after that, so conditionGO stays active.
            TweenAlpha.Begin(LimitedDeckSelectControllerGO, AnimDuration, 0.01f);
            TweenAlpha.Begin(conditionGO, AnimDuration, 0.01f);
            TouchGuardManager.Guard("LimitedDeckSelectionController.SetDisableDeckSelectionParts");
            yield return new WaitForSeconds(AnimDuration + 0.01f);
            TouchGuardManager.Unguard("LimitedDeckSelectionController.SetDisableDeckSelectionParts");
            LimitedDeckSelectControllerGO.SetActive(false);
        }

        protected override IEnumerator SetEnableDeckSelectionParts()
        {
            // Reactivates the select controller object first, reversing
            // SetDisableDeckSelectionParts, then fades both objects to full alpha under a guard.
            LimitedDeckSelectControllerGO.SetActive(true);
            TweenAlpha.Begin(LimitedDeckSelectControllerGO, AnimDuration, 1f);
            TweenAlpha.Begin(this.conditionGO, AnimDuration, 1f);
            TouchGuardManager.Guard("LimitedDeckSelectionController.SetEnableDeckSelectionParts");
            yield return new WaitForSeconds(AnimDuration + 0.01f);
            TouchGuardManager.Unguard("LimitedDeckSelectionController.SetEnableDeckSelectionParts");
        }

        private IEnumerator SetDisableDeckSelectionUI()
        {
            // Fades the depth buttons out, and only after the wait deactivates them and hides the
            // limited condition UI.
            TweenAlpha.Begin(depthButtonRoot, AnimDuration, 0.01f);
            TouchGuardManager.Guard("LimitedDeckSelectionController.SetDisableDeckSelectionUI");
            yield return new WaitForSeconds(AnimDuration + 0.01f);
            TouchGuardManager.Unguard("LimitedDeckSelectionController.SetDisableDeckSelectionUI");
            depthButtonRoot.SetActive(false);
            this.LimitedDeckConditionController.SetVisibility(false);
        }


        private IEnumerator SetEnableDeckSelectionUI()
        {
            // The fade-in starts while depthButtonRoot may still be inactive from
            // SetDisableDeckSelectionUI, and it is reactivated and the condition UI shown only
            // after the wait.
            TweenAlpha.Begin(this.depthButtonRoot, AnimDuration, 1f);
            TouchGuardManager.Guard("LimitedDeckSelectionController.SetEnableDeckSelectionUI");
            yield return new WaitForSeconds(AnimDuration + 0.01f);
            TouchGuardManager.Unguard("LimitedDeckSelectionController.SetEnableDeckSelectionUI");
            depthButtonRoot.SetActive(true);
            this.LimitedDeckConditionController.SetVisibility(true);
        }

        public override void OnAutoOrganizeButtonTapped()
        {
            if (this.AutoDeckModel == null && this.LimitedDeckSelectController == null)
            {
                return;
            }
            // Uses the same limitedAutoOrganize routine that Initialize runs for a changed war
            // field or an over-limit deck.
            StartCoroutine(this.AutoDeckModel.limitedAutoOrganize());
            this.LimitedDeckSelectController.UpdateDeckView();

            this.TapAutoDeckOrganizeButton();
        }


        public override void OnGotoHelperListButtonTapped()
        {
            // Both departure buttons do nothing unless the theme has limited master data, and then
            // they run the gate-keeper check, where failing switches to AbortAlertView instead of
            // leaving.
            if (!LimitedWarFieldThemeModel.HasLimitedMaster())
            {
                return;
            }

            if (this.CanLimitedWarFieldGateKeeperAbort())
            {
                base.OnGotoHelperListButtonTapped();
            }
            else
            {
                CurrentState = DeckSelectionState.AbortAlertView;
            }
        }

        public override void OnGotoWarFieldButtonTapped()
        {
            if (!LimitedWarFieldThemeModel.HasLimitedMaster())
            {
                return;
            }

            if (this.CanLimitedWarFieldGateKeeperAbort())
            {
                base.OnGotoWarFieldButtonTapped();
            }
            else
            {
                CurrentState = DeckSelectionState.AbortAlertView;
            }
        }


        public override void OnBackButtonTapped()
        {
            // The base back handling runs first, then only the gate-keeper UI is disposed and the
            // facade reference dropped, so the next check fetches the facade again.
            base.OnBackButtonTapped();

            // LimitedWarFieldGateKeeperのUIだけ消す
            if (this.LimitedWarFieldGateKeeperFacade != null)
            {
                this.LimitedWarFieldGateKeeperFacade.DisposeUI();
                this.LimitedWarFieldGateKeeperFacade = null;
            }
        }

        private bool CanLimitedWarFieldGateKeeperAbort()
        {
            // Builds a fresh gate-keeper model from the user, the limited deck and the theme on
            // every check.
            var deck = new UserDeckModelBuilder().BuildByID(DeckConst.LimitedWarFieldDeckId);
            var model = new LimitedWarFieldGateKeeperModel(this.UserModel, deck, this.LimitedWarFieldThemeModel);

            // Choosing deck organization in the gate-keeper UI calls the base deck-organize
            // handler.
            Action deckCallBack = () =>
            {
                base.OnDeckOrganizeButtonTapped();
            };

            Action cancelCallback = () =>
            {
                // 出撃キャンセル時のキャンセルを押すは、出撃を続けるが押されたの挙動と同じ
                base.CurrentState = DeckSelectionState.DeckSelectionView;
            };

            // The facade is a component on this same object, and it is fetched and initialized
            // again on each check, using the reward detail widget's size as the detail size.
            LimitedWarFieldGateKeeperFacade = base.GetComponent<LimitedWarFieldGateKeeperFacade>();

            Vector2 detailSize = rewardDetailController.gameObject.GetComponent<UIWidget>().localSize;

            LimitedWarFieldGateKeeperFacade.Initialize(model, base.gameObject, 2u, detailSize, true);
            LimitedWarFieldGateKeeperFacade.OnDeckCalback += deckCallBack;

            // errorCount stays 0 unless CheckIfEnterable reports a count through its callback
            // before returning. The method returns true only when the final count is 0, so a
            // reported 2 gives false and leads the callers to AbortAlertView.
            int errorCount = 0;

            LimitedWarFieldGateKeeperFacade.CheckIfEnterable((obj) =>
            {
                errorCount = obj;
            }, cancelCallback);

            return errorCount == 0;
        }
    }
}
