/*
 * Runs the world-map scene for regular scenarios and steps the player through three levels: a
 * scenario list, a war-field list and a deck selection, ending in deck organizing, the war-field
 * battle or the city scene. Initialize creates the model builders and starts a coroutine that
 * reads the scene parameter. With no parameter, the scene shows the scenario list of the current
 * world, first showing a pending world-unlock dialog if there is one. With a parameter, it
 * rebuilds all three levels at once for the war field the player returned from. Controllers raise
 * events that this class wires to its handlers, and the shared fields worldViewModel,
 * listRegularWarFieldModel and deckSelectionViewModel carry the current selection between those
 * handlers. String-keyed touch guards block input while views are built or animated, and a
 * world-select panel can swap the displayed world by reloading areas and rebuilding the scenario
 * list.
 */
using TeldaRel.DeAL; 
using TeldaRel.Scene;
using TeldaRel.Transaction; 
using Landetix.Library;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.CharacterBanishment;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WorldMap;
using Landetix.GameComponent.ScenarioOpening.Controller;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.Friend;
using Landetix.Model.Inventory;
using Landetix.Model.SceneParameter;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WorldMap.Regular;
using Landetix.GameComponent.WorldMap.WorldSelect;
using Landetix.GameComponent.WorldMap.WorldUnlock;
using Landetix.Model.Item;
using Landetix.Model.World;
using Landetix.Model.WorldMap.Regular;
using Landetix.GameComponent.WorldMap.Area;

namespace Landetix.SceneRoot
{
    /// <summary>
    /// Initialize and the deck-selection paths fetch these three view builders with GetComponent,
    /// so Unity adds them whenever this component is added.
    /// </summary>
    [RequireComponent(typeof(WarFieldSelectionViewBuilder))]
    [RequireComponent(typeof(RegularScenarioSelectionViewBuilder))]
    [RequireComponent(typeof(DeckSelectionViewBuilder))]
    public class WorldScenarioRoot : SceneRoot, IBackKeyAcceptable
    {
        [SerializeField]
        private GameObject uiRoot;

        [SerializeField]
        private GameObject scenarioOpeningLayout;

        [SerializeField]
        private GameObject debugMenu;

        [SerializeField]
        private WarFieldGateKeeperFacade gateKeeperFacade;

        [SerializeField]
        private GameObject capacityOverDialogPrefab;

        [SerializeField]
        private UIPanel dialogPanel;

        [SerializeField]
        private GameObject characterDetailPrefab;

        [SerializeField]
        private GameObject selectWorldButton;

        [SerializeField]
        private Animation selectWorldButtonAnim;

        /// <summary>
        /// The same key is used by both deck-selection build paths: Guard runs before the build
        /// starts and Unguard runs in the build callback, so taps stay blocked until the deck
        /// controller's events are wired.
        /// </summary>
        private string touchGuardKeyForDeckInitializing = "WorldMapRoot.touchGuardKeyForDeckInitializing";

        /// <summary>
        /// This controller is replaced each time BuildToShowScenario or the deck-organize return
        /// path builds a new scenario-list view, and its events are subscribed again on each new
        /// instance.
        /// </summary>
        private RegularScenarioSelectionController worldMapController;

        private WarFieldSelectionController warFieldSelectionController;

        private DeckSelectionController deckSelectionController;

        private GameObject goScenarioOpeningLayout;

        private WorldSelectViewBuilder worldSelectViewBuilder;

        private WorldSelectController worldSelectController;

        private WorldModelBuilder worldModelBuilder;

        private UserWorldModelBuilder userWorldModelBuilder;

        [SerializeField]
        private GameObject worldUnlockDialogPrefab;

        private GameObject worldUnlockDialogGO;

        private WorldUnlockController worldUnlockController;

        private ScenarioModelBuilder scenarioModelBuilder;

        private ScenarioListModelBuilder scenarioListModelBuilder;

        private RegularScenarioSelectionViewBuilder scenarioSelectionViewBuilder;

        private WorldViewModelBuilder worldViewModelBuilder;

        private WorldViewModel worldViewModel;

        // 現在表示している世界のID
        private uint currentWorldID = WorldMaster.OdaWorldID;

        private WarFieldModelBuilder warFieldModelBuilder;

        private WarFieldListModelBuilder warFieldListModelBuilder;

        private WarFieldListModel warFieldListModel;

        /// <summary>
        /// Holds the war-field view models of the scenario currently opened.
        /// InitializeGateKeeperFacade, OnTransitToDeckOrganize and DeckCharacterTapped find the
        /// chosen war field here through IsSelected. Only OnWarFieldBackButtonTapped empties the
        /// list, and each fill appends to it.
        /// </summary>
        private List<AbstractWarFieldViewModel> listRegularWarFieldModel;

        private WarFieldSelectionViewBuilder regularWarFieldSelectionBuilder;

        private GiftModelBuilder giftModelBuilder;

        /// <summary>
        /// Reads and writes go straight to the shared UserModel, so a deck change made during deck
        /// selection is the deck ID that the deck-organize parameters read later.
        /// </summary>
        private byte CurrentDeckID
        {
            get { return ModelFacade.Get<UserModel>().CurrentDeckID; }
            set { ModelFacade.Get<UserModel>().CurrentDeckID = value; }
        }

        private DeckSelectionViewModel deckSelectionViewModel;

        private DeckSelectionViewBuilder deckSelectionViewBuilder;

        private AreaBuilder areaBuilder;

        private WorldMapAreaViewManipulator manipulator;

        private AudioEvent aeScenarioOpening;

        private CharacterFacade characterFacade;

        private FriendCharacterModel friendCharacterModel;

        /// <summary>
        /// Stays null when the scene is entered without a parameter. When the player comes back
        /// from deck organize, the back action sets it with a war-field ID, and ShowScenarioOrDeck
        /// uses it to pick the return path.
        /// </summary>
        private ScenarioSelectionSceneParameter scenarioSelectionSceneParameter;

        /// <summary>
        /// OnSceneTransitionFinished sets this flag. ShowHudEnumerator waits for it before showing
        /// the header and footer, and OnClickWorldSelectButton ignores taps until it is true.
        /// </summary>
        private bool isTransitionFinished = false;

        protected override void OnSceneTransitionFinished()
        {
            isTransitionFinished = true;
        }

        /// <summary>
        /// Called only on the deck-organize return path, where the back actions in
        /// OnTransitToDeckOrganize and DeckCharacterTapped build the parameter with a war-field ID.
        /// If WarFieldID has no value, it throws instead of returning a default ID.
        /// </summary>
        private uint GetWarFieldIDBackFromDeckOrganize()
        {
            // Sceneを切り替えるタイミングでScenarioSelectionSceneParameterが構築されているはずなので、チェック
            if (!scenarioSelectionSceneParameter.WarFieldID.HasValue)
            {
                throw new NullReferenceException("ScenarioSelectionSceneParameter warFieldID is not set");
            }
            return scenarioSelectionSceneParameter.WarFieldID.Value;
        }

        protected override void OnSceneSwitchCompleted()
        {
        }

        /// <summary>
        /// Restores the HUD state for the next scene: it hides the footer and turns the HUD camera
        /// back on, because GetInitializer may have turned it off. It then removes the tutorial
        /// action registered in Initialize and disposes the cached resources.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            HudManager.HideFooter(null, false);
            HudManager.SetCameraActive(true);
            TutorialDirector.Instance.UnregisterTutorialAction(TutorialActionID.DisableGoBackButtonOfDeckSelection);
            CachedResourceManager.Instance.ResourceCache.DisposeAllResources();
        }

        /// <summary>
        /// The builders are created in dependency order: ScenarioListModelBuilder takes
        /// scenarioModelBuilder, and WorldModelBuilder and WorldViewModelBuilder take builders
        /// created on the lines above them. Moving these lines would pass unassigned fields.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Registers this root so the back key calls Back(). The world-select panel later
            // pushes its own element on top and pops it when it closes.
            HistoryManager.PushBackableElem(this);

            this.warFieldModelBuilder = new WarFieldModelBuilder();
            this.warFieldListModelBuilder = new WarFieldListModelBuilder();

            this.scenarioModelBuilder = new ScenarioModelBuilder();
            this.scenarioListModelBuilder = new ScenarioListModelBuilder(scenarioModelBuilder);

            this.userWorldModelBuilder = new UserWorldModelBuilder();
            this.worldModelBuilder = new WorldModelBuilder(
                warFieldModelBuilder,
                scenarioModelBuilder,
                scenarioListModelBuilder,
                userWorldModelBuilder);

            listRegularWarFieldModel = new List<AbstractWarFieldViewModel>();

            this.worldViewModelBuilder = new WorldViewModelBuilder(worldModelBuilder, scenarioListModelBuilder);
            this.scenarioSelectionViewBuilder = GetComponent<RegularScenarioSelectionViewBuilder>();
            this.worldSelectViewBuilder = GetComponent<WorldSelectViewBuilder>();

            giftModelBuilder = new GiftModelBuilder();

            characterFacade = new CharacterFacade();

            // 初期化コルーチンを開始
            StartCoroutine(GetInitializer(() => ShowScenarioOrDeck()));

            // チュートリアル
            TutorialDirector.Instance.RegisterTutorialAction(TutorialActionID.DisableGoBackButtonOfDeckSelection, (callback) =>
            {
                // This action reads deckSelectionController, so the tutorial must fire it only
                // after a deck-selection view has been built. The callback is optional.
                deckSelectionController.DisableBackButton();

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// This one clip drives both directions of the world-select button: move-in plays it
        /// forward, and both move-out methods play it backward with speed -1.
        /// </summary>
        private string selectButtonMoveIn = "WorldSelectButtonMoveIN";

        void Update()
        {
        }

        /// <summary>
        /// BuildToBeShownUnlock returns a world whose unlock dialog is still pending, or null; with
        /// null the flow continues at once. Otherwise the dialog is added under this object and
        /// anchored to uiRoot. The callback runs only on Close, after the world's
        /// IsShownUnlockDialog flag is set and HeapManager.UpdateDirtyDao is called.
        /// </summary>
        private void ShowUnlockWorldDialog(Action callback)
        {
            WorldModel worldModel = worldModelBuilder.BuildToBeShownUnlock();
            if(worldModel == null)
            {
                callback();
                return;
            }

            // 表示する
            this.worldUnlockDialogGO = NGUITools.AddChild(gameObject, this.worldUnlockDialogPrefab);
            worldUnlockDialogGO.GetComponent<UIWidget>().SetAnchor(uiRoot);

            this.worldUnlockController = worldUnlockDialogGO.GetComponent<WorldUnlockController>();

            this.worldUnlockController.Initialize(worldModel);
            this.worldUnlockController.LoadResources();

            this.worldUnlockController.Close += () =>
            {
                userWorldModelBuilder.BuildByWorldID(worldModel.ID).IsShownUnlockDialog = true;
                HeapManager.UpdateDirtyDao();

                callback();
            };

            this.worldUnlockController.Show();
        }

        // コールバックで指定された処理だけを行うだけのコルーチン
        private IEnumerator GetCallbackRoutine(Action callback)
        {
            // Wraps an action as a one-step enumerator so it can sit in a GetSerialized list and
            // run only after the enumerators before it finish. A null callback makes the step a
            // no-op.
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// The body never yields before its end, so StartCoroutine runs it, and the
        /// ShowScenarioOrDeck callback, in the same frame as Initialize. AreaBuilder is initialized
        /// here because ShowScenarioOrDeck uses it at once.
        /// </summary>
        private IEnumerator GetInitializer(Action callback = null)
        {
            areaBuilder = GetComponent<AreaBuilder>();
            areaBuilder.Initialize(gameObject);

            
            // The parameter is stored in a field for the path choice in ShowScenarioOrDeck and for
            // GetWarFieldIDBackFromDeckOrganize.
            this.scenarioSelectionSceneParameter = this.GetSceneParameter();

            // A LastWarFieldID of 0 leaves currentWorldID at its default, WorldMaster.OdaWorldID.
            // Any other value switches the map to the world that contains that war field.
            uint currentWarFieldID = ModelFacade.Get<UserModel>().LastWarFieldID;
            if (currentWarFieldID != 0)
            {
                currentWorldID = worldModelBuilder.BuildByWarFieldID(currentWarFieldID).ID;
            }

            // The world-select button starts hidden. SelectButtonMoveIn slides it in only once the
            // scenario list has been displayed.
            this.SelectButtonMoveOutImmediately();
            HudManager.ResetAnchors();

            // When no transition object exists, the HUD camera is turned off here;
            // OnSceneUnloadStarted turns it back on.
            if (SceneSwitchManager.TransitionObject == null)
            {
                // Hudのアクティブをfalseにしないとロードで一瞬HUDが表示される
                HudManager.SetCameraActive(false);
            }

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Loads area resources for the unlocked scenarios of currentWorldID. After loading, it
        /// builds the map and takes the manipulator from it. With no scene parameter, it builds the
        /// scenario list, then shows any unlock dialog, then shows the list and HUD with an
        /// immediate camera move. With a parameter, it starts the deck-organize return path.
        /// </summary>
        private void ShowScenarioOrDeck()
        {
            // Only unlocked scenarios are used for this first area load. The return path later
            // reloads areas with BuildByWorldID, which does not filter out locked scenarios.
            ScenarioListModel scenarioListModel = this.scenarioListModelBuilder.BuildByWorldIDWithUnlocked(this.currentWorldID);    

            IEnumerator loadAreaResourceEnumerator = this.areaBuilder.LoadResources(scenarioListModel);

            Action loadCompletedAction = delegate ()
            {
                // リソースロード完了時

                // マップを生成
                GameObject areasGameObject = this.areaBuilder.Build(scenarioListModel);

                // View操作を行うクラスのリセ取得
                this.manipulator = areasGameObject.GetComponent<WorldMapAreaViewManipulator>();

                // 最初に描画する場所の情報をSceneParameter等から構築完了しているかどうか
                if (scenarioSelectionSceneParameter == null)
                {
                    StartCoroutine(  Enumerator.GetSerialized(
                        new List<IEnumerator>(){
                            BuildToShowScenario(this.currentWorldID),
                            GetCallbackRoutine(()=>
                            {
                                this.ShowUnlockWorldDialog(()=>
                                {
                                    this.ShowScenarioListAndOtherInitialUI(true);
                                });
                            })
                        }
                        )
                    );                       
                }
                else
                {
                    // 裏でプレイヤー表示と戦場表示を行う
                    StartCoroutine(GetShowDeckSelectionViewFromDeckOrganize());
                }
            };

            IEnumerator launchAreaLoad = loadAreaResourceEnumerator;
            // Serializing the load enumerator with the completion callback makes
            // areaBuilder.Build, and everything after it, wait until all area resources have
            // loaded.
            StartCoroutine(Enumerator.GetSerialized(
                new List<IEnumerator>(){
                    launchAreaLoad,
                    GetCallbackRoutine(loadCompletedAction)
                }
            ));
        }

        /// <summary>
        /// Rebuilds all three levels without entry animations for the war field named in the scene
        /// parameter. It derives the scenario and world from warFieldID and reloads areas for that
        /// world's full scenario list. It then shows the scenario list already in its selected
        /// state and the war-field list with the returning cell selected. Last, it starts the
        /// deck-selection build.
        /// </summary>
        private IEnumerator GetShowDeckSelectionViewFromDeckOrganize()
        {
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.RefreshWarFieldSelect);
            uint warFieldID = this.GetWarFieldIDBackFromDeckOrganize(); // 戻ってきたときは

            WarFieldModel warFieldModel = warFieldModelBuilder.BuildByWarFieldID(warFieldID);
            ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioID(warFieldModel.ScenarioID);

            // currentWorldID is overwritten from the war field's scenario, so
            // GetScenarioOpeningBGM and the world-select panel later use the world the player
            // returned to.
            currentWorldID = scenarioModel.WorldID;
            worldViewModel = worldViewModelBuilder.BuildByWorldIDWithUnlockedAndSelected(scenarioModel.WorldID, warFieldModel.ScenarioID);

            ScenarioListModel scenarioListModel = this.scenarioListModelBuilder.BuildByWorldID(currentWorldID);
            
            // 必要リソースのロード
            IEnumerator loadResourcesEnumeartor = this.areaBuilder.LoadResources(scenarioListModel);
            // Stepping the load enumerator by hand yields each of its steps from this coroutine,
            // so ReplaceAreas runs only after every resource has loaded.
            while (loadResourcesEnumeartor.MoveNext())
            {
                yield return loadResourcesEnumeartor.Current;
            }

            // Replaces the areas that ShowScenarioOrDeck built from the unlocked-only list with
            // areas for this world's full scenario list.
            areaBuilder.ReplaceAreas(scenarioListModel);

            // ViewBuild
            scenarioSelectionViewBuilder.Initialize(worldViewModel);
            GameObject scenarioSelectionGO = scenarioSelectionViewBuilder.Build();

            worldMapController = scenarioSelectionGO.GetComponent<RegularScenarioSelectionController>();
            worldMapController.Initialize(worldViewModel);

            // 常設シナリオ選択画面を演出さえ行わず一足飛びに表示する
            worldMapController.Display(() => { Debug.Log("show scenario");}, true);
            // Two handlers are attached to ScenarioSelected: this one opens the war-field list,
            // and the one below moves the map manipulator. Both run on each selection.
            worldMapController.ScenarioSelected += OnTransitToWarFieldSelection;

            worldMapController.StartToSnap += (RegularScenarioViewModel viewModel) => 
            {
                manipulator.OnScenarioSnapped(viewModel.Model);
            }; 
            worldMapController.ScenarioSelected += (RegularScenarioViewModel viewModel) =>
            {
                manipulator.OnScenarioSelected(viewModel.Model);
            }; 

            // Puts the scenario list straight into its selected-scenario state with no animation,
            // to match the war-field level that is displayed next.
            worldMapController.TransitToScenarioSelectedStateImmediately(worldViewModel.CurrentSelectedModel);

            // 遷移時に戦場選択ボタンを消す(アニメーションを走らせず即時消去)
            SelectButtonMoveOutImmediately();

            // 常設第2階層：戦場一覧
            warFieldListModel = warFieldListModelBuilder.BuildByScenarioID(warFieldModel.ScenarioID);
            // Each war field gets a view model. Only the one whose ID equals warFieldID starts
            // selected: returning from war field 12 marks only the model with ID 12. Locked war
            // fields are added but get IsDisplayed false.
            warFieldListModel.WarFieldModels.ForEach(model =>
            {
                // 今回選択された戦場であるかどうか
                bool isCurrentSelected = model.ID == warFieldID;

                var viewModel = new RegularWarFieldViewModel(model, isCurrentSelected);
                viewModel.IsDisplayed = model.IsLocked == false;

                listRegularWarFieldModel.Add(viewModel);
            });
            regularWarFieldSelectionBuilder = GetComponent<WarFieldSelectionViewBuilder>();
            regularWarFieldSelectionBuilder.Initialize(listRegularWarFieldModel, ModelFacade.Get<UserModel>(), InventoryModel.WarFieldTicket());
            GameObject wfGO = regularWarFieldSelectionBuilder.Build(-320);

            // build.
            warFieldSelectionController = wfGO.GetComponent<WarFieldSelectionController>();
            warFieldSelectionController.Initialize();

            // The return path shows the list with DisplayImmediately, whereas
            // OnTransitToWarFieldSelection uses the animated Display.
            warFieldSelectionController.DisplayImmediately();
            warFieldSelectionController.WarFieldSelected += OnWarFieldSelected;

            // Viewで同期を取るためのロジック
            AbstractWarFieldViewModel currentWarFieldViewModel = listRegularWarFieldModel.Find(warFieldViewModel => warFieldViewModel.IsSelected);

            // enable切りかえと、SelectCell(currentWarFieldViewModel)がほぼ同時のタイミングなので、
            // まずはenable切りかえしたうえで
            yield return null;

            // Select情報の同期を取り、ロジックの打ち消し
            warFieldSelectionController.SelectCellImmediately(currentWarFieldViewModel);

            // A scenario must be selected when the war-field back button is tapped, otherwise this
            // throws. The scenario is deselected before OnWarFieldBackButtonTapped tears the list
            // down.
            warFieldSelectionController.BackButtonTapped += () =>
            {
                if(worldViewModel.CurrentSelectedModel == null)
                {
                    throw new NullReferenceException("scenario is not selected");
                }

                worldViewModel.CurrentSelectedModel.DeselectScenario();

                this.OnWarFieldBackButtonTapped();
            };

            // 常設第3階層：デッキ一覧
            var deckMap = new UserDeckModelBuilder().BuildNormal();
            deckSelectionViewModel = new DeckSelectionViewModel(deckMap, currentWarFieldViewModel);

            CachedResourceManager cachedResourceManager = CachedResourceManager.Instance;
            deckSelectionViewBuilder = GetComponent<DeckSelectionViewBuilder>();
            deckSelectionViewBuilder.Initialize(cachedResourceManager, deckSelectionViewModel);
            // The guard lifts inside the build callback below, after every deck-controller event
            // is wired.
            TouchGuardManager.Guard(touchGuardKeyForDeckInitializing);

            // CurrentDeckID is passed so the deck view opens on the deck stored in UserModel.
            StartCoroutine(deckSelectionViewBuilder.BuildEnumerator(
                deckSelectionGo => 
                {
                    deckSelectionController = deckSelectionGo.GetComponent<DeckSelectionController>();

                    deckSelectionController.Display(() => 
                    {
                        TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.ShowedDeckSelect);
                    }); 

                    deckSelectionController.GotoHelperListButtonTapped += OnGotoHelperListButtonTapped;
                    deckSelectionController.GotoWarFieldButtonTapped += OnGotoWarFieldButtonTapped;

                    deckSelectionController.BackButtonTapped += 
                        () => 
                        {
                            // The war field is marked deselected before the deck view is disposed
                            // and the war-field list is shown again.
                            currentWarFieldViewModel.SetToBeDeselected();
                            OnDeckSelectionClickBackButton();
                        };

                    deckSelectionController.TapDeckOrganizeButton += OnTransitToDeckOrganize;

                    deckSelectionController.CharacterDetailRequested += ShowCharacterDetail;
                    deckSelectionController.ChangeCurrentDeckID += (currentDeckID) => 
                    {
                        // Each deck change reported by the controller is written through the
                        // CurrentDeckID property into UserModel.
                        CurrentDeckID = currentDeckID;
                    };
                    deckSelectionController.DeckCharacterTapped += DeckCharacterTapped;

                    TouchGuardManager.Unguard(touchGuardKeyForDeckInitializing);
                }, 
                CurrentDeckID));

            yield break;
        }

        // 描画する常設シナリオ情報だけを構築するコルーチン
        private IEnumerator BuildToShowScenario(UInt32 worldID)
        {
            // Builds the view model for the world's unlocked scenarios and a new scenario-list
            // view and controller, and wires their events. It does not display anything;
            // ShowScenarioListAndOtherInitialUI displays the list. The body runs to its end
            // without yielding.
            this.worldViewModel = this.worldViewModelBuilder.BuildByWorldIDWithUnlocked(worldID);

            scenarioSelectionViewBuilder.Initialize(this.worldViewModel);
            GameObject scenarioSelectionGO = this.scenarioSelectionViewBuilder.Build();

            worldMapController = scenarioSelectionGO.GetComponent<RegularScenarioSelectionController>();
            worldMapController.Initialize(this.worldViewModel);

            worldMapController.ScenarioSelected += OnTransitToWarFieldSelection;

            worldMapController.StartToSnap += (RegularScenarioViewModel viewModel) => 
            {
                manipulator.OnScenarioSnapped(viewModel.Model);
            }; 
            worldMapController.ScenarioSelected += (RegularScenarioViewModel viewModel) =>
            {
                manipulator.OnScenarioSelected(viewModel.Model);
            }; 

            // This tutorial trigger fires every time the scenario list is rebuilt, including after
            // world select.
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.FinishAtuskoTutorial);
            yield break;
        }

        // HUD周りの初期化もこちらで行う
        private void ShowScenarioListAndOtherInitialUI(bool moveCameraImmediately = false)
        {
            // When the character count is over capacity, the header is hidden and the
            // auto-banishment pre-step runs first. Its onOk checks the count again: still over
            // opens the fixing window, otherwise the HUD is shown. The scenario list is displayed
            // in either case.
            if (InventoryModel.IsCharacterCountAboveCapacity())
            {
                // キャラ上限オーバー時はオーバーの解消ができなくなるのでヘッダーは非表示に。
                HudManager.HideHeader();

                Action onOk = () =>
                {
                    // Checked again because the pre-step may have brought the count back under
                    // capacity.
                    if (InventoryModel.IsCharacterCountAboveCapacity())
                    {
                        ShowCapacityOverFixingWindow();
                    }
                    else
                    {
                        StartCoroutine(ShowHudEnumerator());
                    }
                };

                Landetix.GameComponent.CharacterBanishment.AutoBanishment.ProcessBeforeCapacityOverFixing.Execute
                (
                    gameObject,
                    uiRoot.gameObject,
                    BackgroundColorFilter.BgFilterType.WARFIELD,
                    onOk
                );
            }
            else
            {
                StartCoroutine(ShowHudEnumerator());
            }

            // Once the list is displayed, the button slides in and the camera goes to the selected
            // or newest scenario. The camera jumps there on first entry (true); after world select
            // (false) it moves through the snap handler.
            worldMapController.Display(() =>
            {
                StartCoroutine(this.SelectButtonMoveIn());

                if (moveCameraImmediately)
                {
                    manipulator.MoveCameraToCurrentScenarioImmediately(this.GetCurrentSnappedScenarioModel());
                }
                else
                {
                    manipulator.OnScenarioSnapped(this.GetCurrentSnappedScenarioModel());
                }
            });
        }

        /// <summary>
        /// If the window closes with IsFixed true, the HUD is shown. Otherwise the scene switches
        /// to City, so the player never stays on the map while over capacity.
        /// </summary>
        private void ShowCapacityOverFixingWindow()
        {
            CapacityOverFixingWindow overFixingWindow = GameDialogFactory.OpenDialog<Landetix.GameComponent.Shop.CapacityOverFixingWindow>(
              gameObject,
              capacityOverDialogPrefab);
            overFixingWindow.BgColorFilterActive = true;
            overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;
            overFixingWindow.OnDialogCloseAction += () =>
            {
                if (overFixingWindow.IsFixed)
                {
                    StartCoroutine(this.ShowHudEnumerator());
                }
                else
                {
                    //城に戻る
                    SceneSwitcher.SwitchScene(Scenes.City);
                }
            };
        }

        /// <summary>
        /// Returns the scenario to focus the camera on: null when no world view model exists, else
        /// the selected scenario, else the newest one from GetNewestScenario.
        /// </summary>
        private ScenarioModel GetCurrentSnappedScenarioModel()
        {
            if (worldViewModel == null)
            {
                return null;
            }

            if (worldViewModel.CurrentSelectedModel != null)
            {
                return worldViewModel.CurrentSelectedModel.Model;
            }

            ScenarioModel lastScenario = worldViewModel.GetNewestScenario().Model;

            if (lastScenario == null)
            {
                return null;
            }

            return lastScenario;
        }

        private void DisposeScenarioList()
        {
            this.scenarioSelectionViewBuilder.Dispose();
        }

        private IEnumerator ShowHudEnumerator()
        {
            // Polls once per frame until OnSceneTransitionFinished sets the flag.
            while (!isTransitionFinished)
            {
                yield return null;
            }

            // ここに描画処理ロジックを含めている理由は、シーン切り替え演出を打ち切った場合にも描画するため
            // Show*** なので内部の実装はMonoBehaviorで即時表示する方式を採用
            HudManager.ShowHeader(HudMode.WorldScenario);
            HudManager.ShowFooter(HudMode.WorldScenario);
            yield break;
        }

        /// <summary>
        /// The steps run in this order: guard input, cover the deck view, start loading the BGM
        /// bank, and fade out the current audio event over 0.06 s. Then it waits one second, waits
        /// until the bank is loaded, and adds the opening layout. After one more frame it plays the
        /// BGM and the animation, and lifts the guard. The controller's EndAnimation then leads to
        /// OnEndScenarioOpening.
        /// </summary>
        private IEnumerator ShowScenarioOpening(AbstractWarFieldViewModel selectedWarFieldModel)
        {
            Debug.Log("ScenarioOpening...:" + selectedWarFieldModel.Title);
            TouchGuardManager.Guard("WorldMapRoot.ShowScenarioOpening");

            this.deckSelectionController.CoverWithFilter(1f);

            // The list always has two entries: bgm[0] is the bank name and bgm[1] is the event
            // name.
            IList<string> bgm = this.GetScenarioOpeningBGM();

            DeALAudio.Instance.LoadBank(bgm[0]);

            DeALAudioPlayer dealAudioPlayer = GetComponent<DeALAudioPlayer>();
            AudioEvent findAudioEvent = dealAudioPlayer.AudioEvent;
            if (findAudioEvent != null)
            {
                findAudioEvent.Stop(0.06f);
            }
            // This fixed one-second wait comes before the bank-load poll, so the opening starts at
            // least one second after the tap.
            yield return new WaitForSeconds(1.0f);

            while (!DeALAudio.Instance.IsBankLoaded(bgm[0]))
            {
                yield return null;
            }

            //Load済みのオープニングをアタッチさせる
            goScenarioOpeningLayout = NGUITools.AddChild(this.gameObject, this.scenarioOpeningLayout);
            ScenarioOpeningController soController = goScenarioOpeningLayout.GetComponent<ScenarioOpeningController>();
            // Subscribed before Initialize and Play, so the handler is in place before the opening
            // starts playing.
            soController.EndAnimation += this.OnEndScenarioOpening;
            soController.Initialize(selectedWarFieldModel);

            // BGM再生　Animationの待ち時間なし
            yield return null;

            // 即時再生だと音が出ない。
            this.aeScenarioOpening = DeALAudio.Instance.Play(bgm[0], bgm[1]);
            soController.Play();

            // チュートリアル
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.ShowedScenarioOpening);

            // The key must match the Guard call at the top of this coroutine exactly, or the guard
            // stays up.
            TouchGuardManager.Unguard("WorldMapRoot.ShowScenarioOpening");
        }

        /// <summary>
        /// 戦場選択画面で戦場が選択された際のコールバックメソッド
        /// </summary>
        /// <param name="warFieldCellController">タッチ位置にあったControllerの参照</param>
        private void OnWarFieldSelected(WarFieldCellController warFieldCellController)
        {
            // After starting the deck-selection build, it releases the touch guard held under the
            // cell controller's select key.
            ShowDeckSelectionView(warFieldCellController.ViewModel);
            TouchGuardManager.UnguardAllIfNecessary("WarFieldCellController.SelectWarField");
        }

        /// <summary>ScenarioOpenning終了時にWarFieldシーンに切り替える</summary>
        /// <param name="warFieldViewModel">アニメーションで選択されたWarFieldのModel</param>
        /// <remarks></remarks>
        private void OnEndScenarioOpening(AbstractWarFieldViewModel warFieldViewModel)
        {
            // Stops the opening BGM and clears the field so it is not stopped twice, then unloads
            // the bank before switching to the WarField scene.
            if (this.aeScenarioOpening != null)
            {
                this.aeScenarioOpening.Stop();
                this.aeScenarioOpening = null;
            }

            IList<string> bgm = this.GetScenarioOpeningBGM();

            // The bank name is recomputed from currentWorldID, so it matches the bank loaded in
            // ShowScenarioOpening as long as the world has not changed in between.
            DeALAudio.Instance.UnloadBank(bgm[0]);

            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.FinishedDeckOrganize0);

            // WarFieldSceneへの遷移
            SceneSwitcher.SwitchScene(Scenes.WarField);
        }

        #region 戦場選択時の戦場編成遷移
        /// <summary>
        /// 戦場選択されたのち、デッキ選択画面を描画する際のロジック
        /// </summary>
        /// <param name="warFieldViewModel">選択された戦場</param>
        private void ShowDeckSelectionView(AbstractWarFieldViewModel warFieldViewModel)
        {
            // This is the normal path, from a tap on a war-field cell. It prepares the tutorial
            // for the chosen war field and marks that war field selected. It then hides the
            // header, which OnDeckSelectionClickBackButton shows again, and builds the deck view
            // as the return path does.
            TutorialDirector.Instance.PrepareWarFieldSelection(warFieldViewModel.Model.ID);
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.RefreshWarFieldSelect);

            // The later handlers look up the war field through IsSelected on
            // listRegularWarFieldModel, not through this parameter.
            warFieldViewModel.SetToBeSelected();

            HudManager.Header.Hide(null, false);

            var deckMap = new UserDeckModelBuilder().BuildNormal();
            deckSelectionViewModel = new DeckSelectionViewModel(deckMap, warFieldViewModel);

            CachedResourceManager cachedResourceManager = CachedResourceManager.Instance;
            deckSelectionViewBuilder = GetComponent<DeckSelectionViewBuilder>();
            deckSelectionViewBuilder.Initialize(cachedResourceManager, deckSelectionViewModel);
            TouchGuardManager.Guard(touchGuardKeyForDeckInitializing);

            StartCoroutine(deckSelectionViewBuilder.BuildEnumerator(
                go => 
                {
                    deckSelectionController = go.GetComponent<DeckSelectionController>();

                    deckSelectionController.Display(() => 
                    {
                        Debug.Log("deck selection displayed");

                        TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.ShowedDeckSelect);
                    });

                    deckSelectionController.GotoHelperListButtonTapped += OnGotoHelperListButtonTapped;
                    deckSelectionController.GotoWarFieldButtonTapped += OnGotoWarFieldButtonTapped;

                    deckSelectionController.BackButtonTapped += 
                        () => 
                        {
                            warFieldViewModel.SetToBeDeselected();

                            OnDeckSelectionClickBackButton();
                        };

                    deckSelectionController.TapDeckOrganizeButton += OnTransitToDeckOrganize;

                    deckSelectionController.CharacterDetailRequested += ShowCharacterDetail;
                    deckSelectionController.ChangeCurrentDeckID += (currentDeckID) => 
                    {
                        CurrentDeckID = currentDeckID;
                    };
                    deckSelectionController.DeckCharacterTapped += DeckCharacterTapped;

                    TouchGuardManager.Unguard(touchGuardKeyForDeckInitializing);
                }, 
                CurrentDeckID));
        }
        #endregion

        #region デッキ選択画面のロジック

        #region 助っ人設定
        /// <summary>
        /// A tap is ignored when the deck map has no entry for the selected deck.
        /// InitializeGateKeeperFacade indexes DeckMap by that key and would throw otherwise. Then
        /// the entry check runs with false and with the controller's onSuccess.
        /// </summary>
        private void OnGotoHelperListButtonTapped(Action onSuccess)
        {
            if (!this.deckSelectionViewModel.DeckMap.ContainsKey(this.deckSelectionViewModel.CurrentSelectedDeck))
            {
                return;
            }
            this.InitializeGateKeeperFacade();
            gateKeeperFacade.CheckIfEnterable(onSuccess, false);
        }
        #endregion

        #region 戦場遷移
        /// <summary>
        /// Keeps the same deck-map check as the helper-list path. It differs only in the second
        /// argument, true, and in the success action, which plays a sound and starts the scenario
        /// opening for the selected war field.
        /// </summary>
        private void OnGotoWarFieldButtonTapped()
        {
            if (!this.deckSelectionViewModel.DeckMap.ContainsKey(this.deckSelectionViewModel.CurrentSelectedDeck))
            {
                return;
            }
            AbstractWarFieldViewModel currentWarFieldViewModel = this.InitializeGateKeeperFacade();
            Action onSuccess = () =>
            {
                DeALAudio.Instance.Play("Common3DSE", "Horagai");
                StartCoroutine(this.ShowScenarioOpening(currentWarFieldViewModel));
            };
            gateKeeperFacade.CheckIfEnterable(onSuccess, true);
        }

        /// <summary>
        /// Collects the selected war field, the selected scenario, the friend chosen in the helper
        /// list, the current deck, the user model and the war-field ticket inventory into a gate
        /// keeper model. It hands the facade the deck-organize and city callbacks and returns the
        /// war field for the caller's success action.
        /// </summary>
        private AbstractWarFieldViewModel InitializeGateKeeperFacade()
        {
            AbstractWarFieldViewModel currentWarFieldViewModel = listRegularWarFieldModel.Find(viewModel => viewModel.IsSelected);
            RegularScenarioViewModel currentScenarioViewModel = worldViewModel.CurrentSelectedModel;
            HelperListViewCondition friendsCondition = deckSelectionController.HelperListViewCondition;
            UserDeckModel currentUserDeckModel = this.deckSelectionViewModel.DeckMap[this.deckSelectionViewModel.CurrentSelectedDeck];
            WarFieldGateKeeperModel warFieldGateKeeperModel = new WarFieldGateKeeperModel(ModelFacade.Get<UserModel>(), currentUserDeckModel, currentWarFieldViewModel.Model, currentScenarioViewModel.Model, friendsCondition.ChosenFriendCharacterModel, characterFacade, 0, InventoryModel.WarFieldTicket());
            gateKeeperFacade.Initialize(warFieldGateKeeperModel, gateKeeperFacade.gameObject, OnTransitToDeckOrganize, OnTappedCityButton);
            return currentWarFieldViewModel;
        }
        #endregion

        #region 戦場選択からあｈ引き
        /// <summary>
        /// 戦場選択画面で戦闘へ進む画面で、戦場選択へ戻るボタン
        /// </summary>
        private void OnDeckSelectionClickBackButton()
        {
            // Drops the deck view model and disposes its view, shows the war-field list again, and
            // restores the header hidden in ShowDeckSelectionView.
            deckSelectionViewModel = null;
            deckSelectionViewBuilder.Dispose();

            warFieldSelectionController.Show(() => 
            {
                Debug.Log("Show");
            });

            // マップ画面には　戻る場合も戻らない場合もフッターが表示されている
            HudManager.ShowHeader(HudMode.WorldScenario);
        }
        #endregion

        #endregion

        #region 戦場選択
        
        /// <summary>
        /// Guards input, fills listRegularWarFieldModel from the scenario's war fields, builds and
        /// animates in the war-field list and wires its events. The guard lifts only when the
        /// world-select button's slide-out animation ends.
        /// </summary>
        private void OnTransitToWarFieldSelection(RegularScenarioViewModel scenarioModel)
        {
            string transitToWarFieldSelectionGuardKey = "WorldMapRoot.TransitToWarFieldSelectionKey";
            TouchGuardManager.Guard(transitToWarFieldSelectionGuardKey);

            uint scenarioID = scenarioModel.ID;

            warFieldListModel = warFieldListModelBuilder.BuildByScenarioID(scenarioID);
            warFieldListModel.WarFieldModels.ForEach(
                model =>
                {
                    // No war field starts selected here, unlike the return path; locked war fields
                    // are added but hidden.
                    var viewModel = new RegularWarFieldViewModel(model);
                    viewModel.IsDisplayed = model.IsLocked == false;

                    listRegularWarFieldModel.Add(viewModel);
                });

            regularWarFieldSelectionBuilder = GetComponent<WarFieldSelectionViewBuilder>();
            regularWarFieldSelectionBuilder.Initialize(listRegularWarFieldModel, ModelFacade.Get<UserModel>(), InventoryModel.WarFieldTicket());
            GameObject warfieldSelectionGO = regularWarFieldSelectionBuilder.Build(-320);

            // build
            this.warFieldSelectionController = warfieldSelectionGO.GetComponent<WarFieldSelectionController>();
            this.warFieldSelectionController.Initialize();
            
            warFieldSelectionController.Display(() => 
            {
                Debug.Log("warField end");
            });

            warFieldSelectionController.WarFieldSelected += OnWarFieldSelected;
            warFieldSelectionController.BackButtonTapped += () =>
            {
                // Deselects the scenario captured from the selection event before the list is torn
                // down.
                scenarioModel.DeselectScenario();

                this.OnWarFieldBackButtonTapped();
            };

            // 遷移時に戦場選択ボタンを消す(アニメーションで)
            StartCoroutine(SelectButtonMoveOut(() => 
            {
                TouchGuardManager.Unguard(transitToWarFieldSelectionGuardKey);
            })); 

            //「初めて戦場選択」
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.FirstWarFieldSelect);
        }

        /// <summary>
        /// Shows the footer, then empties listRegularWarFieldModel and drops the war-field list
        /// model so the next scenario selection starts from an empty list. It disposes the list
        /// view, displays the scenario list again and slides the world-select button back in.
        /// </summary>
        private void OnWarFieldBackButtonTapped()
        {
            HudManager.ShowFooter(HudMode.WorldScenario);

            listRegularWarFieldModel.Clear();
            this.warFieldListModel = null;

            this.regularWarFieldSelectionBuilder.Dispose();

            worldMapController.Display(() => 
            {
                Debug.Log("displayed");
            });

            StartCoroutine(SelectButtonMoveIn());
        }
        #endregion

        /// <summary>
        /// Switches to DeckOrganize in Select mode for the user's current deck. The back callback
        /// reopens this scene with a ScenarioSelectionSceneParameter holding the selected war
        /// field's ID, which makes ShowScenarioOrDeck take the return path. The ID is read when the
        /// back action runs.
        /// </summary>
        private void OnTransitToDeckOrganize()
        {
            AbstractWarFieldViewModel currentWarFieldViewModel = listRegularWarFieldModel.Find(viewModel => viewModel.IsSelected);
            
            Action backAction = () => 
            {
                SceneSwitcher.SwitchScene(
                    Scenes.WorldScenario,
                    new ScenarioSelectionSceneParameter(currentWarFieldViewModel.Model.ID, WarFieldEntranceResource.Stamina));
            };
            DeckOrganizeSceneParameter deckOrganizeSceneParameter = new DeckOrganizeSceneParameter
            (
                DeckOrganizeSceneParameter.InnerSceneType.Select,

                deckID: ModelFacade.Get<UserModel>().CurrentDeckID,

                backButtonCallback: backAction
            );

            SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
        }

        /// <summary>
        /// Given to the gate keeper facade as its city callback.
        /// </summary>
        private void OnTappedCityButton()
        {
            SceneSwitcher.SwitchScene(Scenes.City);
        }
        
        /// <summary>
        /// Uses the world's bank and event when the world exists and has a non-empty bank name;
        /// otherwise it returns a fixed default pair.
        /// </summary>
        private IList<string> GetScenarioOpeningBGM()
        {
            WorldModel worldModel = worldModelBuilder.BuildByWorldID(this.currentWorldID);
            if (worldModel != null && string.IsNullOrEmpty(worldModel.BGMBankName) == false)
            {
                return new List<string>() { worldModel.BGMBankName, worldModel.BGMEventName };
            }
            return new List<string>() { "ScenarioSelectBGM", "BGM_05" };
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Returns null when the switcher has no ScenarioSelectionSceneParameter;
        /// ShowScenarioOrDeck then takes the fresh-entry path.
        /// </summary>
        private ScenarioSelectionSceneParameter GetSceneParameter()
        {
            ScenarioSelectionSceneParameter scenarioSelectionSceneParameter = SceneSwitcher.GetAndDestroyParam<ScenarioSelectionSceneParameter>();
            if (scenarioSelectionSceneParameter == null)
            {
                return null;
            }
            return scenarioSelectionSceneParameter;
        }

        /// <summary>
        /// Adds the detail view under dialogPanel after playing a confirm sound.
        /// </summary>
        private void ShowCharacterDetail(IUserCharacter userCharacter)
        {
            DeALAudio.Instance.Play("CommonUISE", "Okay");

            GameObject characterDetailGameObject = NGUITools.AddChild(dialogPanel.gameObject, characterDetailPrefab);
            CharacterDetailController characterDetailController = characterDetailGameObject.GetComponent<CharacterDetailController>();

            characterDetailController.Initialize(userCharacter, 0u);
            // The detail panel's depth is one above dialogPanel's, so it draws on top of the
            // dialog panel.
            characterDetailController.SetPanelDepth(dialogPanel.depth + 1);
        }

        /// <summary>
        /// Taps are ignored while the deck is snapping, so a swipe does not also open a swap.
        /// Otherwise it switches to DeckOrganize in Swap mode for the tapped unit and slot. It uses
        /// the same back action as OnTransitToDeckOrganize, so returning rebuilds this scene for
        /// the selected war field.
        /// </summary>
        private void DeckCharacterTapped(BaseController baseController, UnitController unitController, UserDeckCharacterController userDeckCharacterController)
        {
            // スワイプ処理と競合しないようにする。
            if (this.deckSelectionController.IsDeckSnapping)
            {
                return;
            }

            DeALAudio.Instance.Play("CommonUISE", "Select_Normal");

            AbstractWarFieldViewModel currentWarFieldViewModel = listRegularWarFieldModel.Find(viewModel => viewModel.IsSelected);

            Action backAction = () => 
            {
                SceneSwitcher.SwitchScene(
                    Scenes.WorldScenario,
                    new ScenarioSelectionSceneParameter(currentWarFieldViewModel.Model.ID, WarFieldEntranceResource.Stamina));
            };

            byte currentDeckID = ModelFacade.Get<UserModel>().CurrentDeckID;

            DeckOrganizeSceneParameter deckOrganizeSceneParameter = new DeckOrganizeSceneParameter
            (
                 DeckOrganizeSceneParameter.InnerSceneType.Swap,
                 deckID: currentDeckID,
                 unitID: unitController.DeckUnitModel.UnitID,
                 slotID: userDeckCharacterController.ViewModel.SlotID.Value,

                 backButtonCallback: backAction
            );
            SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParameter);
        }

        // IBackKeyAcceptable.Back()
        public void Back()
        {
            // Pops this element from the back history and then acts as if the footer's city button
            // was tapped.
            HistoryManager.PopBackableElem();
            HudManager.Footer.OnClickGoToCityButton();
        }

        /// <summary>
        /// Taps are ignored until the scene transition has finished.
        /// </summary>
        public void OnClickWorldSelectButton()
        {
            if (!isTransitionFinished)
            {
                return;
            }

            Debug.Log("OnClickWorldSelectButton");
            StartCoroutine(GetShowWorldSelectionEnumerator());
        }

        /// <summary>
        /// Guards input and runs the panel's build in place; the build callback keeps the
        /// controller and wires its events. It then pushes the controller for back-key handling and
        /// hides the footer, and starts three phases in series: hiding the scenario list and
        /// sliding out the button together, showing the panel and zooming the camera together, and
        /// lifting the guard. This coroutine ends right after starting them.
        /// </summary>
        private IEnumerator GetShowWorldSelectionEnumerator()
        {
            string showWorldSelectTouchGuardKey = "WorldMapRoot.ShowWorldSelectTouchGuard";
            TouchGuardManager.Guard(showWorldSelectTouchGuardKey);
            IEnumerator buildEnumerator = worldSelectViewBuilder.BuildEnumerator(
                                currentWorldID,
                                worldModelBuilder,
                                giftModelBuilder,
                                (controller ) => { this.worldSelectController = controller;
                                                        this.worldSelectController.BackButtonClick += this.OnClickWorldSelectBackButton;
                                                        this.worldSelectController.ConfirmButtonClick += this.OnClickWorldSelectConfirmButton;
                                                        this.worldSelectController.SelectIcon += this.OnClickSelectIcon; }
                            );

            while (buildEnumerator.MoveNext())
            {
                yield return buildEnumerator.Current;
            }

            // 世界選択が画面に表示されそうになるタイミングでシーン切り替え時のBack挙動をバインドしなおす
            HistoryManager.PushBackableElem(this.worldSelectController); 

            HudManager.HideFooter();

            // The scenario-list view is disposed when its hide finishes. worldMapController then
            // has no view until BuildToShowScenario builds a new one on back or confirm.
            IEnumerator hideEnumerator = this.worldMapController.HideForWorldSelect(
                    () => { this.scenarioSelectionViewBuilder.Dispose(); }
            );

            IEnumerator hideEnumerators = Enumerator.GetParallelized(
                new List<IEnumerator>(){
                    hideEnumerator,
                    SelectButtonMoveOut()
                }
            );

            IEnumerator showEnumerator = worldSelectController.GetShowEnumerator();
            IEnumerator touchUnguardEnumerator = Enumerator.GetCallbackEnumerator(
                () => {TouchGuardManager.Unguard(showWorldSelectTouchGuardKey);}
            );


            // 世界選択の演出を見やすくするため、カメラを寄らせる
            float WorldSelectCameraScale = 1.3f;
            float WorldSelectChangeScaleDuration = 0.5f;
            // Zooms to scale 1.3 over 0.5 seconds while hiding the markers, in parallel with the
            // panel's show animation.
            IEnumerator scaleChangeEnumerator = manipulator.ChangeScaleAndHideMarkerEnumerator(WorldSelectCameraScale, WorldSelectChangeScaleDuration);

            IEnumerator showEnumerators = Enumerator.GetParallelized(
                new List<IEnumerator>(){
                    showEnumerator,
                    scaleChangeEnumerator
                }
            );

            // The touch guard lifts only after both hide steps and both show steps have finished.
            StartCoroutine(
                Enumerator.GetSerialized(
                    new List<IEnumerator>(){
                            hideEnumerators,
                            showEnumerators,
                            touchUnguardEnumerator
                    }
                )
            );


            yield break;
        }

        /// <summary>
        /// Pops the world-select back element and disposes the panel. It then reloads and replaces
        /// the areas for the unchanged currentWorldID, rebuilds the scenario list and shows it with
        /// the camera moved through the snap handler.
        /// </summary>
        private void OnClickWorldSelectBackButton()
        {
            // IsBackKeyAcceptableのpop （ワールド選択パネルを起動した際にpushしているはず）
            HistoryManager.PopBackableElem();

            worldSelectViewBuilder.Dispose();
            
            ScenarioListModel scenarioListModel = scenarioListModelBuilder.BuildByWorldIDWithUnlocked(currentWorldID);    
            StartCoroutine(Enumerator.GetSerialized(
                new List<IEnumerator>() {
                    areaBuilder.LoadResources(scenarioListModel),
                    GetCallbackRoutine( () => {areaBuilder.ReplaceAreas(scenarioListModel); }),  //　1面だけしか表示されていなかったり、背景がレーヤーより前に表示されたりしているのを解消
                    BuildToShowScenario(currentWorldID),
                    GetCallbackRoutine( () => {ShowScenarioListAndOtherInitialUI(false);})
                }
            ));
        }

        /// <summary>
        /// Follows the same steps as the back button but for the confirmed world, with a loading
        /// indicator.
        /// </summary>
        private void OnClickWorldSelectConfirmButton(WorldModel worldModel)
        {       
            // 開発中はロード中だとわかるように・・
            LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftLoadingDialog();

            // currentWorldID is set before the rebuild, so the areas, the scenario list and any
            // later opening BGM all use the newly confirmed world.
            currentWorldID = worldModel.ID;
            HistoryManager.PopBackableElem();

            worldSelectViewBuilder.Dispose();
            
            ScenarioListModel scenarioListModel = scenarioListModelBuilder.BuildByWorldIDWithUnlocked(worldModel.ID);    
            StartCoroutine(Enumerator.GetSerialized(
                new List<IEnumerator>() {
                    areaBuilder.LoadResources(scenarioListModel),
                    GetCallbackRoutine( () => {areaBuilder.ReplaceAreas(scenarioListModel); }),  //　1面だけしか表示されていなかったり、背景がレーヤーより前に表示されたりしているのを解消
                    BuildToShowScenario(worldModel.ID),
                    GetCallbackRoutine( () => {
                                            ShowScenarioListAndOtherInitialUI(false);
                                        loadingIndicator.Close();})
                }
            ));
        }
        
        // Selectハンドラは引数を伴う
        private void OnClickSelectIcon(WorldModel worldModel)
        {
            // Only previews the world: it hides the marker and moves the camera over 0.5 s to the
            // position of that world's first scenario. currentWorldID stays unchanged until
            // confirm.
            ScenarioModel scenarioModel = scenarioModelBuilder.BuildFirstScenarioByWorldID(worldModel.ID);

            //     マップ画面で選択されたシナリオを中央へ移動させる 
            float scrollTweenTime = 0.5f;
            manipulator.HideMarker();
            StartCoroutine( 
                    manipulator.MoveTo(new Vector3(scenarioModel.CameraPosX, scenarioModel.CameraPosY, 0.0f), scrollTweenTime)
                ); 

        }

        /// <summary>
        /// time = 0 is set after normalizedTime = 1 and overrides it, so the reversed clip starts
        /// at its first frame and stops there at once. That frame is where the animated move-out
        /// ends. Play runs even if the clip state is missing.
        /// </summary>
        private void SelectButtonMoveOutImmediately()
        {
            AnimationState state = this.selectWorldButtonAnim[this.selectButtonMoveIn];
            if (state != null)
            {
                state.normalizedTime = 1;
                state.speed = -1;
                state.enabled = true;
                state.time = 0;
            }
            this.selectWorldButtonAnim.Play(this.selectButtonMoveIn);
        }

        /// <summary>
        /// Plays the clip forward from its start and yields each frame until it stops playing.
        /// </summary>
        private IEnumerator SelectButtonMoveIn()
        {
            AnimationState state = this.selectWorldButtonAnim[this.selectButtonMoveIn];
            if (state != null)
            {
                state.normalizedTime = 0;
                state.speed = 1;
                state.enabled = true;
            }
            this.selectWorldButtonAnim.Play(this.selectButtonMoveIn);
            while (this.selectWorldButtonAnim.IsPlaying(this.selectButtonMoveIn))
            {
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Plays the same clip backward from its end and waits for it to stop before invoking the
        /// callback; OnTransitToWarFieldSelection uses that callback to lift its touch guard.
        /// </summary>
        private IEnumerator SelectButtonMoveOut(Action callback = null)
        {
            AnimationState state = this.selectWorldButtonAnim[this.selectButtonMoveIn];
            if (state != null)
            {
                state.normalizedTime = 1;
                state.speed = -1;
                state.enabled = true;
            }
            this.selectWorldButtonAnim.Play(this.selectButtonMoveIn);
            while (this.selectWorldButtonAnim.IsPlaying(this.selectButtonMoveIn))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
            yield break;
        }
    }
}
