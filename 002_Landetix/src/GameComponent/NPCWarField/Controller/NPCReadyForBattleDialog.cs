/*
 * Runs the pre-battle dialog of an NPC war field, where the player checks enemies and rewards,
 * picks a deck and a helper, and starts or backs out of a battle. Initialize must be called before
 * Open, because Open and the close handling use the war field controller and war field that
 * Initialize stores. Awake hooks the dialog's open and close events to a map touch guard. That
 * guard is held while the dialog is open and released when it closes, or at the end of
 * BackButtonRoutine when the player backs out. Button handlers check isTransitioningToBattle and
 * the ButtonRoutine touch guard so only one action runs at a time. The helper list and deck
 * selection are child views, and this panel's depth is lowered to 0 while they are shown and
 * raised back to 1200 when they close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.NPCWarField.DeckSelection;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WorldMap.Dialog;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.NPCWarField;
using Landetix.Model.SceneParameter;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// Full-screen dialog that switches between an enemy panel and a reward panel and routes the
    /// battle, deck, friend and back buttons to the war field.
    /// </summary>
    public class NPCReadyForBattleDialog : FullScreenDialogBase
    {
        [SerializeField] private TweenAlpha enemyPanelTween;
        [SerializeField] private TweenAlpha rewardPanelTween;
        [SerializeField] private UIButton switchToRewardsButton;
        [SerializeField] private UIButton switchToEnemiesButton;
        [SerializeField] private NPCBattlePlayerController playerController;
        [SerializeField] private NPCBattleAreaRewardController areaRewardController;
        [SerializeField] private UISprite background;
        [SerializeField] private UISprite backButton;
        [SerializeField] private ParticleEffectPlayer vsEffect;
        [SerializeField] private UIButton friendSelectionCancelButton;
        [SerializeField] private UIButton friendSelectionDecideButton;
        [SerializeField] private GameObject characterDetailPrefab;
        [SerializeField] private UIButton friendSelectionButton;
        [SerializeField] private UIButton battleButton;
        [SerializeField] private GameObject dialogPanel;
        [SerializeField] private GameObject deckCostOverDialogPrefab;

        /// <summary>
        /// Serializable pairing of an effect prefab name and the transform that the spawned effect
        /// is attached to.
        /// </summary>
        [Serializable]
        public class ParticleEffectPlayer
        {
            public String prefabName;
            public Transform parent;

            /// <summary>
            /// Loads the prefab by appending prefabName to the fixed UI effect folder path,
            /// instantiates it under parent, and places it at the parent's origin. A new instance
            /// is spawned on each call.
            /// </summary>
            public void Play()
            {
                GameObject prefab = ParticlePrefabManager.LoadPrefab("Prefabs/Battle/Effects/UIEffect/" + prefabName);
                GameObject effect = GameObject.Instantiate(prefab) as GameObject;
                effect.transform.parent = parent;
                effect.transform.localPosition = Vector3.zero;
            }
        }

        private WarFieldController warFieldController;
        private IWarField warfield;
        private NPCDeckSelectionController deckSelectionController;
        private DeckSelectionViewModel deckSelectionViewModel;
        private HelperListView helperListView;
        /// <summary>
        /// Set only by OnClickBackButton, and read when the dialog closes to choose between simply
        /// releasing the map guard and running the full back-out routine.
        /// </summary>
        private bool isOnClickBack = false;
        private bool isTransitioningToBattle = false;

        /// <summary>
        /// Both open handlers run in the order they were added: the map touch guard is taken first,
        /// then the UI rect is invalidated.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.OnDialogOpened += () => SetWarfieldMapTouchGuard(true);
            this.OnDialogClosed += () => OnDialogClosedCallback();
            this.OnDialogOpened += () => InvalidateUIRect();
        }

        /// <summary>
        /// A close that does not come from the back button only releases the map guard. A
        /// back-button close keeps the guard until BackButtonRoutine finishes restoring the field.
        /// </summary>
        private void OnDialogClosedCallback()
        {
            if (!isOnClickBack)
            {
                SetWarfieldMapTouchGuard(false);
                return;
            }
            // The coroutine is started on the war field controller rather than on this dialog, so
            // it is not tied to this dialog component's coroutines.
            warFieldController.StartCoroutine(BackButtonRoutine());
        }

        /// <summary>
        /// Restores the field view, clears the pending battle, and moves the first unit of the
        /// user-side deck back. It polls once per frame until no unit is moving, then shows the
        /// footer and waits for AppearUnits to signal through its callback. Only after that is the
        /// map touch guard released.
        /// </summary>
        private IEnumerator BackButtonRoutine()
        {
            warFieldController.UIRootController.ShowUnitStatusView();
            warFieldController.UIRootController.ShowAreaFlags();
            warfield.ClearBattle();
            IUnit unit = warfield.GetPlayerBySide(WarFieldSide.User).Deck.Units[0];
            unit.MoveBack();
            warFieldController.UIRootController.HideDimmer();

            while (warfield.CurrentMovingUnit != null)
            {
                yield return null;
            }

            HudManager.ShowFooter(HudMode.NPCWarField, false);
            bool appearingUnits = true;
            // The callback clears appearingUnits, and the loop below yields frames until that
            // happens.
            warFieldController.StartCoroutine(warFieldController.AppearUnits(0, () => { appearingUnits = false; }, true));
            while (appearingUnits)
            {
                yield return null;
            }

            SetWarfieldMapTouchGuard(false);
            yield break;
        }

        /// <summary>
        /// The battle and friend buttons stay disabled until playerController reports through its
        /// callback, so neither can be tapped before it has finished initialising. The helper
        /// view's cancel and decide buttons stay disabled until OpenFriendDialog opens the list.
        /// </summary>
        public void Initialize(WarFieldController warFieldController, IWarField warfield, UserDeckModel userDeckModel)
        {
            // Sets the Offset widget's alpha to 0.01 rather than fully transparent.
            transform.FindChild("Offset").GetComponent<UIWidget>().alpha = 0.01f;
            this.warFieldController = warFieldController;
            this.warfield = warfield;

            battleButton.isEnabled = false;
            friendSelectionButton.isEnabled = false;
            playerController.Initialize(userDeckModel, null, () =>
            {
                battleButton.isEnabled = true;
                friendSelectionButton.isEnabled = true;
            });
            InitializeRewardPanel();

            friendSelectionCancelButton.onClick.Add(new EventDelegate(OnCancelHelperView));
            friendSelectionDecideButton.onClick.Add(new EventDelegate(OnOkHelperView));
            friendSelectionCancelButton.isEnabled = false;
            friendSelectionDecideButton.isEnabled = false;
        }

        public override void Open()
        {
            base.Open();
            playerController.UpdateView();
            // Turns off back-key handling on the war field controller while this dialog is open.
            warFieldController.IsBackKeyAcceptable = false;
        }

        /// <summary>
        /// Starts the enemy fade-out right away and delays the reward fade-in by the enemy tween's
        /// duration. For example, with a 0.3 s enemy tween the reward panel starts after 0.3 s. The
        /// buttons are then swapped so only the opposite switch is visible.
        /// </summary>
        public void SwitchToRewardsPanel()
        {
            HideEnemyPanel();
            ShowRewardPanel();
            switchToRewardsButton.gameObject.SetActive(false);
            switchToEnemiesButton.gameObject.SetActive(true);
            switchToEnemiesButton.isEnabled = true;
        }

        /// <summary>
        /// Mirror of SwitchToRewardsPanel. The reward panel hides at once and the enemy panel
        /// returns after the reward tween's duration.
        /// </summary>
        public void SwitchToEnemyPanel()
        {
            HideRewardPanel();
            ShowEnemyPanel();
            switchToEnemiesButton.gameObject.SetActive(false);
            switchToRewardsButton.gameObject.SetActive(true);
            switchToRewardsButton.isEnabled = true;
        }

        /// <summary>
        /// Ignored once a battle transition has started. Otherwise the back flag is set before
        /// Close, so the close handler runs the back-out routine.
        /// </summary>
        public void OnClickBackButton()
        {
            if (isTransitioningToBattle)
            {
                return;
            }
            isOnClickBack = true;
            this.Close();
        }

        /// <summary>
        /// While helperListView is set, the back key cancels the helper view instead of leaving the
        /// dialog.
        /// </summary>
        public override void Back()
        {
            if (helperListView != null)
            {
                OnCancelHelperView();
            }
            else
            {
                OnClickBackButton();
            }
        }

        public void OnCancelHelperView()
        {
            CloseHelperView();
        }

        /// <summary>
        /// The helper is only updated when a friend has actually been chosen. Either way the helper
        /// view is closed.
        /// </summary>
        public void OnOkHelperView()
        {
            if (playerController.HelperListViewCondition.ChosenFriendCharacterModel != null)
                playerController.UpdateSelectedHelper();
            CloseHelperView();
        }

        /// <summary>
        /// Reverses the depth changes made by OpenFriendDialog, where the panel went to 0 and the
        /// background to 100. The panel returns to 1200, the background to 0 and the back button to
        /// 3, and the helper buttons are disabled again.
        /// </summary>
        private void CloseHelperView()
        {
            helperListView.Close();

            friendSelectionCancelButton.isEnabled = false;
            friendSelectionDecideButton.isEnabled = false;
            GetComponent<UIPanel>().depth = 1200;
            background.depth = 0;
            backButton.depth = 3;
        }

        public void OnClickBattleButton()
        {
            if (isTransitioningToBattle)
            {
                return;
            }
            // The flag is set before any check, so a second tap during the checks is ignored. It
            // is reset on the helper-null return below; after the shutdown return the dialog
            // leaves for the city, so the flag stays set there.
            isTransitioningToBattle = true;
            SetButtonRoutineTouchGuard(true);

            // The helper is loaded asynchronously by playerController. If it is not there yet, the
            // tap is dropped and both the flag and the guard are released.
            if (playerController.SelectedHelper == null)
            {
                Debug.Log("SelectedHelper is null. Wait a minute");
                isTransitioningToBattle = false;
                SetButtonRoutineTouchGuard(false);
                return;
            }

            // Long-tap info and drag scroll views across the scene are disabled from here on. They
            // are only re-enabled on the shutdown return below.
            SetEnableCharacterLongtapInfo(false);

            if (warfield is Model.WarField)
            {
                // When ShutdownEventPlayIfClosed reports a shutdown, the battle is not entered and
                // the touch guard is released.
                bool shutDown = (warfield as Model.WarField).ShutdownEventPlayIfClosed();
                if (shutDown)
                {
                    SetEnableCharacterLongtapInfo(true);
                    SetButtonRoutineTouchGuard(false);
                    return;
                }
            }

            // The deck is rebuilt from the user's current deck ID so its cost is checked against
            // the current DeckCostMax.
            UserModel userModel = ModelFacade.Get<UserModel>();
            byte currentDeckId = userModel.CurrentDeckID;
            UserDeckModelBuilder builder = new UserDeckModelBuilder();
            UserDeckModel userDeckModel = builder.BuildByID(currentDeckId);
            // With a cost-over deck, a dialog is added under dialogPanel. It offers deck
            // organising, which returns to the NPC war field after a deck update, or moving to the
            // city. isTransitioningToBattle stays set until that dialog closes and is destroyed.
            if (IsDeckCostOver(userDeckModel, userModel))
            {
                dialogPanel.layer = LayerMask.NameToLayer("2DUI");
                GameObject deckCostOverDialogGO = NGUITools.AddChild(dialogPanel, deckCostOverDialogPrefab);
                deckCostOverDialogGO.GetComponent<UIWidget>().SetAnchor(this.GetComponent<UIRoot>().gameObject.transform);
                DeckCostOverDialogController deckCostOverController = deckCostOverDialogGO.GetComponentInChildren<DeckCostOverDialogController>();
                Action gotoWarField = () => SceneSwitcher.SwitchScene(Scenes.NpcWarField);
                DeckOrganizeSceneParameter sceneParameter = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, null, false, gotoWarField);
                deckCostOverController.Initialize(() => SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sceneParameter),
                                                  () => SceneSwitcher.SwitchScene(Scenes.City), true);
                deckCostOverController.OnDialogClosed += () =>
                {
                    isTransitioningToBattle = false;
                    Destroy(deckCostOverDialogGO);
                };
                deckCostOverController.Open();
                SetButtonRoutineTouchGuard(false);
                return;
            }
            
            // The deck and the helper are both handed to the war field before EnterIntoBattle. The
            // guard is released and this dialog is closed only in its completion callback.
            warfield.SetCurrentBattleDeck(playerController.UserDeckModel);
            warfield.SetSelectedHelper(playerController.SelectedHelper);
            warfield.EnterIntoBattle(() =>
            {
                SetButtonRoutineTouchGuard(false);
                this.Close();
            });
        }

        /// <summary>
        /// The touch guard only covers the synchronous setup. The selection view itself is built by
        /// a coroutine started in ShowDeckSelectionView.
        /// </summary>
        public void OnClickDeckButton()
        {
            if (isTransitioningToBattle)
            {
                return;
            }
            SetButtonRoutineTouchGuard(true);

            WarFieldModel warFieldModel = new WarFieldModelBuilder().BuildByWarFieldID(warfield.ID);
            NPCWarFieldViewModel warFieldViewModel = new NPCWarFieldViewModel(warFieldModel);
            ShowDeckSelectionView(warFieldViewModel);
            SetButtonRoutineTouchGuard(false);
        }

        public void OnClickFriendButton()
        {
            if (isTransitioningToBattle)
            {
                return;
            }
            if (playerController.SelectedHelper == null)
            {
                Debug.Log("SelectedHelper is null. Wait a minute");
                return;
            }
            // Seeds the helper list with the current helper so it opens with that helper as the
            // chosen one.
            playerController.HelperListViewCondition.ChosenFriendCharacterModel = playerController.SelectedHelper;
            StartCoroutine(OpenFriendDialog());
        }

        /// <summary>
        /// Creates the helper list as a child of this dialog and drops this panel's depth to 0. It
        /// hides the field's status views, flags, HUD and dimmer when a UIRootController is found.
        /// After one frame between Initialize and Open, it enables the helper buttons and releases
        /// the guard.
        /// </summary>
        private IEnumerator OpenFriendDialog()
        {
            SetButtonRoutineTouchGuard(true);
            helperListView = GameDialogFactory.CreateDialog<HelperListView>(gameObject, "Prefabs/Friend/HelperListView");
            GetComponent<UIPanel>().depth = 0;

            UIRootController uiRootController = transform.parent.GetComponentInChildren<UIRootController>();
            if (uiRootController != null)
            {
                uiRootController.HideUnitStatusView();
                uiRootController.HideAreaFlags();
                uiRootController.NPCHudController.HideHud();
                uiRootController.HideDimmer();
            }

            helperListView.Initialize(CachedResourceManager.Instance.ResourceCache, playerController.HelperListViewCondition);
            background.depth = 100;

            yield return null;

            helperListView.Open();

            friendSelectionCancelButton.isEnabled = true;
            friendSelectionDecideButton.isEnabled = true;
            SetButtonRoutineTouchGuard(false);
        }

        public void PlayVsEffect()
        {
            if (vsEffect != null)
            {
                vsEffect.Play();
            }
        }

        private void OnGotoWarFieldButtonTapped()
        {

        }

        private void OnDeckSelectionClickBackButton()
        {
        }

        /// <summary>
        /// Switches to deck organising in select mode. After a successful deck update, an active
        /// NPC war field session gets the user's current deck as its battle deck and dirty data is
        /// written through HeapManager. The NPC war field scene is then reloaded with a true
        /// parameter.
        /// </summary>
        private void OnTransitToDeckOrganize()
        {
            Action onSuccessUpdateDeck = () =>
            {
                UserModel userModel = ModelFacade.Get<UserModel>();
                UserNPCWarFieldSessionModel userNPCWarFieldSessionModel = new UserNPCWarFieldSessionModelBuilder().Build();
                if (userNPCWarFieldSessionModel.HasSession)
                {
                    userNPCWarFieldSessionModel.SessionData.BattleDeckID = userModel.CurrentDeckID;
                    TeldaRel.Transaction.HeapManager.UpdateDirtyDao();
                }

                NPCWarFieldSceneParameter sceneParameter = new NPCWarFieldSceneParameter(true);
                SceneSwitcher.SwitchScene(Scenes.NpcWarField, sceneParameter);
            };

            DeckOrganizeSceneParameter deckOrganizeSceneParameter =
                new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, null, false, onSuccessUpdateDeck);
            SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
        }

        /// <summary>
        /// A null character only logs a warning. Otherwise the detail view is added under "UI Root"
        /// at panel depth 2000 and shifted one unit back along z, since Vector3.back is (0, 0, -1).
        /// </summary>
        private void ShowCharacterDetail(IUserCharacter characterModel)
        {
            if (characterModel == null)
            {
                Debug.LogWarning("CharacterModel is null");
                return;
            }

            DeALAudio.Instance.Play("CommonUISE", "Okay");

            GameObject characterDetailGameObject = NGUITools.AddChild(transform.root.FindChild("UI Root").gameObject, characterDetailPrefab);
            characterDetailGameObject.GetComponent<UIPanel>().depth = 2000;
            characterDetailGameObject.transform.localPosition += Vector3.back;
            CharacterDetailController characterDetailController = characterDetailGameObject.GetComponent<CharacterDetailController>();
            characterDetailController.Initialize(characterModel);
        }

        private void OnInitializeDeckSelectDone()
        {
        }

        /// <summary>
        /// Invokes the given callback at once and does nothing else.
        /// </summary>
        private void OnGotoHelperListButtonTapped(Action onSuccess)
        {
            onSuccess();
        }

        /// <summary>
        /// Starts the reward tween at value 0, so the reward panel begins hidden and the enemy
        /// panel is the first one shown.
        /// </summary>
        private void InitializeRewardPanel()
        {
            WarFieldController warFieldController = this.transform.GetComponentInParent<WarFieldController>();

            areaRewardController.Initialize(warFieldController);
            rewardPanelTween.value = 0;
        }

        /// <summary>
        /// For the enemy panel, playing forward hides it and playing in reverse shows it. The alpha
        /// and position tweens are given the same delay so they move together.
        /// </summary>
        private void HideEnemyPanel()
        {
            enemyPanelTween.delay = 0;
            TweenPosition enemyPanelTweenPosition = enemyPanelTween.GetComponent<TweenPosition>();
            enemyPanelTweenPosition.delay = 0;
            enemyPanelTween.PlayForward();
            enemyPanelTweenPosition.PlayForward();

        }

        private void ShowEnemyPanel()
        {
            enemyPanelTween.delay = rewardPanelTween.duration;
			TweenPosition enemyPanelTweenPosition = enemyPanelTween.GetComponent<TweenPosition>();

			enemyPanelTweenPosition.delay = rewardPanelTween.duration;
            enemyPanelTween.PlayReverse();
			enemyPanelTweenPosition.PlayReverse();
        }

        /// <summary>
        /// For the reward panel, playing in reverse hides it and playing forward shows it, the
        /// opposite of the enemy panel.
        /// </summary>
        private void HideRewardPanel()
        {
            rewardPanelTween.delay = 0;
			TweenPosition rewardTweenOffsetUI = rewardPanelTween.GetComponent<TweenPosition>();

			rewardTweenOffsetUI.delay = 0;
            rewardPanelTween.PlayReverse();
			rewardTweenOffsetUI.PlayReverse();
        }

        private void ShowRewardPanel()
        {
            rewardPanelTween.delay = enemyPanelTween.duration;
            TweenPosition rewardTweenOffsetUI = rewardPanelTween.GetComponent<TweenPosition>();
            
            // Copies the delay just set on the alpha tween, so the position tween also waits for
            // the enemy tween's duration.
            rewardTweenOffsetUI.delay = rewardPanelTween.delay;
            rewardPanelTween.PlayForward();
            rewardTweenOffsetUI.PlayForward();
        }

        /// <summary>
        /// Builds the deck selection view over all normal decks and waits in a coroutine for the
        /// view object. The builder's callback hides field UI and the container buttons this dialog
        /// does not use, then shows the view and wires its events. UpdateDeckView runs once the
        /// view has been displayed.
        /// </summary>
        private void ShowDeckSelectionView(AbstractWarFieldViewModel warFieldViewModel)
        {
            warFieldViewModel.SetToBeSelected();

            IDictionary <byte, UserDeckModel> deckMap = new UserDeckModelBuilder().BuildNormal();
            CachedResourceManager loader = CachedResourceManager.Instance;
            NPCDeckSelectionViewBuilder builder = this.GetComponent<NPCDeckSelectionViewBuilder>();
            deckSelectionViewModel = new DeckSelectionViewModel(deckMap, warFieldViewModel);
            builder.Initialize(loader, deckSelectionViewModel);

            StartCoroutine(builder.BuildEnumerator(go =>
            {
                GetComponent<UIPanel>().depth = 0;

                UIRootController uiRootController = transform.parent.GetComponentInChildren<UIRootController>();
                if (uiRootController != null)
                {
                    uiRootController.HideUnitStatusView();
                    uiRootController.HideAreaFlags();
                    uiRootController.NPCHudController.HideHud();
                    uiRootController.HideDimmer();
                }

                go.transform.Find("Container").FindChild("GotoHelperListButton").gameObject.SetActive(false);
                go.transform.Find("Container").FindChild("GotoWarFieldButton").gameObject.SetActive(false);
                go.transform.Find("Container").FindChild("GotoDeckConfirmationButton").gameObject.SetActive(false);
                go.transform.Find("Container").FindChild("ConditionBg").gameObject.SetActive(false);
                go.transform.Find("Container").FindChild("Footer").FindChild("ToggleButton").gameObject.SetActive(false);
                deckSelectionController = go.GetComponent<NPCDeckSelectionController>();
                deckSelectionController.EnableDeckSelectButton();
                deckSelectionController.Display(() => { StartCoroutine(UpdateDeckView(go)); });
                // A chosen deck is looked up by the selected deck ID and validated against
                // DeckCostMax. A NoUnitAvailable error opens an alert on the 2DUI_Front layer and
                // keeps the selection view open. Other errors do not block it. On success the
                // back-history entry is popped, the player's deck updated, depth restored and the
                // view destroyed.
                deckSelectionController.SelectDeck += () =>
                {
                    warFieldViewModel.SetToBeDeselected();
                    UserDeckModel deckModel = deckSelectionViewModel.DeckMap[deckSelectionViewModel.CurrentSelectedDeck];
                    UserModel userModel = ModelFacade.Get<UserModel>();
                    IList<ValidationError> validationErrors = deckModel.Validate((uint)userModel.DeckCostMax);

                    if (deckModel == null || validationErrors.Contains(ValidationError.NoUnitAvailable))
                    {
                        AlertDialog dialog = AlertDialog.OpenOk(
                            this.transform,
                            Text.Get("npc_war_field.no_character_deck_unit.title"),
                            Text.Get("npc_war_field.no_character_deck_unit.message"));
                        dialog.gameObject.layer = LayerMask.NameToLayer("2DUI_Front");
                        return;
                    }
                    TeldaRel.Scene.HistoryManager.PopBackableElem();
                    playerController.UpdateDeck(deckModel);
                    GetComponent<UIPanel>().depth = 1200;
                    Destroy(deckSelectionController.gameObject);

                };
                // Backing out of deck selection only restores this panel's depth and destroys the
                // selection view. The player's deck is left unchanged.
                deckSelectionController.BackButtonTapped += () =>
                {
                    GetComponent<UIPanel>().depth = 1200;
                    Destroy(deckSelectionController.gameObject);
                };
                deckSelectionController.TapDeckOrganizeButton += OnTransitToDeckOrganize;
                deckSelectionController.CharacterDetailRequested += ShowCharacterDetail;
                deckSelectionController.InitializeDeckDone += OnInitializeDeckSelectDone;
            }));
        }

        /// <summary>
        /// Invalidates this object's UIRect and its children, if the component exists.
        /// </summary>
        public void InvalidateUIRect()
        {
            UIRect uiRect = GetComponent<UIRect>();
            if (uiRect != null)
            {
                uiRect.Invalidate(true);
            }
        }

        /// <summary>
        /// Uses the TouchManager guard under a fixed key. Release is skipped when the key is not
        /// held, so releasing it again, as OnDestroy may do after a close, has no effect.
        /// </summary>
        private void SetWarfieldMapTouchGuard(bool guards)
        {
            string key = "NPCReadyForBattleDialog.WarfieldMapTouchGuard";
            if (guards)
            {
                TouchGuardManager.GuardTouchManager(key);
            }
            else
            {
                if (TouchGuardManager.ContainsTouchManagerKey(key))
                {
                    TouchGuardManager.UnguardTouchManager(key);
                }
            }
        }

        /// <summary>
        /// Only a CostOver error counts here. Any other validation error returns false.
        /// </summary>
        private bool IsDeckCostOver(UserDeckModel userDeckModel, UserModel userModel)
        {
            IList<ValidationError> validateErrors = userDeckModel.Validate((uint)userModel.DeckCostMax);
            return validateErrors.Contains(ValidationError.CostOver);
        }
        
        /// <summary>
        /// Taking the guard uses Guard, and releasing uses UnguardAllIfNecessary under the same
        /// fixed key.
        /// </summary>
        private void SetButtonRoutineTouchGuard(bool guards)
        {
            string key = "NPCReadyForBattleDialog.ButtonRoutine";
            if (guards)
            {
                TouchGuardManager.Guard(key);
            }
            else
            {
                TouchGuardManager.UnguardAllIfNecessary (key);
            }
            
        }

        /// <summary>
        /// Searches the whole scene with FindObjectsOfType, so drag scroll views and long-tap icons
        /// outside this dialog are switched as well.
        /// </summary>
        private void SetEnableCharacterLongtapInfo(bool isEnabled){
            foreach(UIMultipleEventDragScrollView scrollview in GameObject.FindObjectsOfType<UIMultipleEventDragScrollView>()){
                scrollview.enabled = isEnabled;
            }
            foreach(UILongTapIcon longtap in GameObject.FindObjectsOfType<UILongTapIcon>()){
                longtap.enabled = isEnabled;
            }
        }

        /// <summary>
        /// Masks deck units that cannot go into this battle while the touch guard is held. For each
        /// BaseController, it polls every frame until UnitControllers appear, then waits per unit
        /// until its DeckUnitModel is set. Any unit other than NPCBattleUnitID gets a mask. The NPC
        /// battle unit gets a different mask only when no deck-character entry for that deck and
        /// unit has a non-zero UserCharacterID.
        /// </summary>
        private IEnumerator UpdateDeckView(GameObject go)
        {
            string guardKey = "NPCReadyForBattleDialog.UpdateDeckView";
            TouchGuardManager.Guard(guardKey);
            BaseController[] _bcs = go.GetComponentsInChildren<BaseController>();
            var userDeckCharacterData = (Dao.PlayerData.UserDeckCharacterData)TeldaRel.Transaction.HeapManager.Get(typeof(Dao.PlayerData.UserDeckCharacterData).ToString());
            foreach(BaseController _bc in _bcs){
                Deck.Controller.UnitController[] _ucs = _bc.gameObject.GetComponentsInChildren<Deck.Controller.UnitController>();
                while (_ucs.Length == 0)
                {

                    _ucs = _bc.gameObject.GetComponentsInChildren<Deck.Controller.UnitController>();
                    yield return null;
                }
                foreach (Deck.Controller.UnitController _uc in _ucs) 
                {                  
                    while (_uc.DeckUnitModel == null)
                    {
                        yield return null;
                    }
                    if (_uc.DeckUnitModel.UnitID != NPCBattlePlayerController.NPCBattleUnitID)
                    {
                        GameObject fadeObject = NGUITools.AddChild(_uc.gameObject, Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/BattelReadyDeckUnitMask"));
                        var _battleDeckMask = fadeObject.GetComponent<BattleDeckMaskController>();
                        _battleDeckMask.SetText("出陣は第一部隊のみです");
                    }
                    else 
                    {
                        // For example, if every entry for this deck and unit has UserCharacterID
                        // 0, the count is 0 and the mask is added.
                        List<Dao.PlayerData.UserDeckCharacterDataEntry> userDeckCharacters
                            = userDeckCharacterData.GetAllMatchedEntry<Dao.PlayerData.UserDeckCharacterDataEntry>(each => 
                                each.DeckID == _bc.DeckModel.DeckID && each.UnitID == NPCBattlePlayerController.NPCBattleUnitID && each.UserCharacterID != 0);
                        if (userDeckCharacters.Count == 0)
                        {
                            GameObject fadeObject = NGUITools.AddChild(_uc.gameObject, Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/BattelReadyDeckUnitMask"));
                            var _battleDeckMask = fadeObject.GetComponent<BattleDeckMaskController>();
                            _battleDeckMask.SetText("武将を設定すれば出陣できます");
                        }
                    }
                }
            }
            TouchGuardManager.Unguard(guardKey);
        }
        /// <summary>
        /// Releases both guards only while a TouchGuardManager instance still exists.
        /// </summary>
        protected override void OnDestroy()
        {
            if (TouchGuardManager.IsInstanceExist)
            {
                SetWarfieldMapTouchGuard(false);
                SetButtonRoutineTouchGuard(false);

            }
            base.OnDestroy();
        }
    }
}
