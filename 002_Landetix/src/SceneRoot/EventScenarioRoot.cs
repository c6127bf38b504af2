/*
 * Runs the event scenario selection scene, moving the player from the scenario list to the war
 * field list, then to deck selection, and finally into the war field scene, sometimes by way of a
 * scenario opening animation. Initialize reads the scene parameter once and sets up three facades
 * taken from this GameObject. It subscribes their events to the handlers below, which switch
 * between the views. With no parameter, the background slides in and the list, banners, title and
 * capacity check follow. With a parameter, the war field list or the deck selection view is
 * rebuilt directly. Touch guards wrap the asynchronous steps, and the HUD is shown only after
 * OnSceneTransitionFinished has set isTransitionFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Events;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.CharacterBanishment;
using AutoBanishment = Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.ScenarioOpening;
using Landetix.GameComponent.ScenarioOpening.Controller;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WorldMap;
using Landetix.GameComponent.WorldMap.Limited;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.Model.Inventory;
using Landetix.Model.SceneParameter;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.WorldMap;
using UnityEngine;
using Landetix.Model.User;
using Landetix.Model.WorldMap.Limited;

namespace Landetix.SceneRoot
{
    using Debug = global::Debug;

    /// <summary>
    /// Initialize fetches the facades with GetComponent; these attributes make Unity add the
    /// required components alongside this root.
    /// </summary>
    [RequireComponent(typeof(WarFieldSelectionFacade))]
    [RequireComponent(typeof(WarFieldSelectionViewBuilder))]
    [RequireComponent(typeof(LimitedScenarioSelectionViewBuilder))]
    [RequireComponent(typeof(DeckSelectionFacade))]
    [RequireComponent(typeof(LimitedScenarioSelectionFacade))]
    public class EventScenarioRoot : SceneRoot, IBackKeyAcceptable
    {
        /// <summary>
        /// Passed to the war field facade's Initialize as the list's top position.
        /// </summary>
        private const float WarFieldListTopPosition = -320.0f;
        /// <summary>
        /// OnGoToWarFieldButtonTapped treats this value, like 0, as "no opening" and switches
        /// straight to the war field scene.
        /// </summary>
        private const UInt32 InvalidScenarioOpeningID = 88;

        private WarFieldModelBuilder warFieldModelBuilder;
        private ScenarioModelBuilder scenarioModelBuilder;

        private DeckSelectionFacade deckSelectionFacade;
        private WarFieldSelectionFacade warFieldSelectionFacade;

        private LimitedScenarioSelectionFacade limitedScenarioSelectionFacade;

        [SerializeField] private GameObject capacityOverDialogPrefab;

        [SerializeField] UIPanel dialogPanel;
        [SerializeField] GameObject eventResultCellPrefab;
        [SerializeField] GameObject noEventCellPrefab;

        private EventScheduleBuilder eventScheduleBuilder;

        private FriendCharacterModel friendCharacterModel;

        private ScenarioSelectionSceneParameter scenarioSelectionSceneParameter;

        private Texture2D background;
        [SerializeField] UITexture backgroundTexture;

        /// <summary>
        /// Set only by OnSceneTransitionFinished; ShowHudEnumerator polls it so the header and
        /// footer never appear before the scene transition ends.
        /// </summary>
        private bool isTransitionFinished = false;

        [SerializeField] GameObject titleGameObject;
        [SerializeField] GameObject scenarioOpeningLayout;
        /// <summary>
        /// Holds the opening layout that ShowScenarioOpening adds as a child of this GameObject.
        /// </summary>
        GameObject goScenarioOpeningLayout;

        private DeckSelectionController deckSelectionController;

        // シナリオ開始時の音
        private AudioEvent aeScenarioOpening;

        /// <summary>
        /// This function is called by Unity when the game starts.
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// This function is called by SceneRoot when the scene is ready.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // First Show
            Singleton<TutorialDirector>.Instance.PrepareFirstTime(TutorialID.FirstOpenEventPortal);
            // Read once here; whether it is null decides below between a fresh entry and restoring
            // a previous view.
            scenarioSelectionSceneParameter = GetSceneParameter();
            limitedScenarioSelectionFacade = gameObject.GetComponent<LimitedScenarioSelectionFacade>();
            limitedScenarioSelectionFacade.Initialize();
            // Selecting a scenario in the list routes to OnScenarioSelected, which either leaves
            // for another scene or opens the war field list.
            limitedScenarioSelectionFacade.ScenarioSelect += OnScenarioSelected;

            scenarioModelBuilder = new ScenarioModelBuilder();
            warFieldModelBuilder = new WarFieldModelBuilder();
            warFieldSelectionFacade = gameObject.GetComponent<WarFieldSelectionFacade>();
            warFieldSelectionFacade.Initialize(ModelFacade.Get<UserModel>(), InventoryModel.WarFieldTicket(), WarFieldListTopPosition);
            warFieldSelectionFacade.WarFieldBackButtonTap += OnWarFieldBackButtonTapped;
            warFieldSelectionFacade.WarFieldSelect += OnWarFieldSelected;

            deckSelectionFacade = gameObject.GetComponent<DeckSelectionFacade>();
            // The deck facade shares this root's ScenarioModelBuilder and is told that the deck
            // view belongs to the EventScenario scene.
            deckSelectionFacade.Initialize(dialogPanel, scenarioModelBuilder, Scenes.EventScenario);
            deckSelectionFacade.DeckSelectionViewBackButtonTap += OnDeckSelectionViewBackButtonTapped;
            deckSelectionFacade.GoToWarFieldButtonTap += OnGoToWarFieldButtonTapped;

            eventScheduleBuilder = new EventScheduleBuilder();
			
            // GetInitializer never yields, so StartCoroutine runs it to its end, callback
            // included, before Initialize reaches the deck clear below.
            StartCoroutine(GetInitializer(() =>
            {
                // To Next Scene
                if (scenarioSelectionSceneParameter == null)
                {
                    // The same key must reach Unguard; it is released only in the list's
                    // completion callback, so touches stay blocked until the list has been
                    // displayed.
                    string guardKey = "EventScenarioRoot.ShowScenarioList";
                    TouchGuardManager.Guard(guardKey);
                    // Runs the enumerators one after another: first wait for BackGroundMoveIn to
                    // stop playing, then build the list.
                    StartCoroutine(Enumerator.GetSerialized(new List<IEnumerator>
                    {
                        GetWaitAnimationEndedEnumerator(),
                        // 背景のアニメーション終了を待ってから、シナリオの表示を開始する
                        Enumerator.GetCallbackEnumerator(() =>
                        {
                            limitedScenarioSelectionFacade.CreateAndDisplay(ScenarioTypeName.EventScenario, WarFieldEntranceResource.Stamina, () =>
                            {
                                TouchGuardManager.Unguard(guardKey);
                            });
                            // The extra cells and banner are added after the list is created so
                            // they attach to it.
                            CreateNoEventCell();
                            CreateEventResultBanner();
							ShowTitle();
                            // Last step of the fresh entry; every path through it ends in
                            // ShowHudEnumerator or a scene switch.
                            HandleCapacityOverFixing();
                        })
                    }));
                }
                else
                {
         
                    // Scenario means the player came back from the war field list with a scenario
                    // ID, and WarField means they came back from deck organizing with a war field
                    // ID.
                    switch (scenarioSelectionSceneParameter.SelectedType)
                    {
                        case SelectedType.Scenario:
                            ShowWarFieldSelectionViewEnumerator();
                            break;
                        case SelectedType.WarField:
                            StartCoroutine(GetShowDeckSelectionViewFromDeckOrganize());
                            break;
                        default:
                            // Any other SelectedType stops initialization with an exception.
                            throw new NotSupportedException("no type for:" + scenarioSelectionSceneParameter.SelectedType);
                    }
                }					 
            }));

            if (limitedScenarioSelectionFacade != null)
            {
                // Started on both paths, after the initializer has already run synchronously.
                StartCoroutine(limitedScenarioSelectionFacade.LimitedUserDeckModelClear());
            }
        }

        protected override void OnSceneLoadFinished()
        {
        }

        protected override void OnSceneTransitionFinished()
        {
            isTransitionFinished = true;
        }

        private IEnumerator GetInitializer(System.Action callback = null)
        {
            // This key pairs with the Unguard at the end; both strings must stay identical or
            // touch input stays blocked.
            TouchGuardManager.Guard("LimitedScenarioRoot.GetInitializer");
            // Scene resources
            while (LoadResources().MoveNext())
            {
            }
            backgroundTexture.mainTexture = background;

            if (scenarioSelectionSceneParameter == null)
            {
                // Fresh entry: the texture starts at the origin and the BackGroundMoveIn animation
                // plays, which GetWaitAnimationEndedEnumerator later waits out.
                backgroundTexture.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                var anim = backgroundTexture.gameObject.GetComponent<Animation>();
                anim.Play("BackGroundMoveIn");
            }
            else
            {
                // Restore path: the background is placed at x = 500 with no animation, and nothing
                // waits for it.
                backgroundTexture.gameObject.transform.localPosition = new Vector3(500f, 0f, 0f);
            }
		
            
			
            // The fallback in GetShowDeckSelectionViewFromDeckOrganize passes no callback and only
            // re-applies the background.
            if (callback != null)
            {
                callback();
            }
            HudManager.ResetAnchors();
            TouchGuardManager.Unguard("LimitedScenarioRoot.GetInitializer");

            yield break;
        }

        private IEnumerator LoadResources()
        {
            // The texture comes from the shared resource cache, which OnSceneUnloadStarted
            // disposes.
            background = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>("Textures/EventScenario/BG/EventScenarioBackground.png");
            yield break;
        }

        /// <summary>
        /// 背景画像のアニメーション終了待ち
        /// </summary>
        /// <returns></returns>
        private IEnumerator GetWaitAnimationEndedEnumerator()
        {
            // Polls once per frame; if the animation is not playing, the enumerator ends at once.
            var anim = backgroundTexture.gameObject.GetComponent<Animation>();
            while(anim.isPlaying) yield return null;
        }

        #region
        /// <summary>
        /// If the character count is over capacity, the header is hidden and the automatic
        /// banishment step runs first. The count is checked again after that step, and the fixing
        /// window opens only if it is still over. In every other case the HUD is shown.
        /// </summary>
        void HandleCapacityOverFixing()
        {
            if (InventoryModel.IsCharacterCountAboveCapacity())
            {
                HudManager.HideHeader();
                AutoBanishment.ProcessBeforeCapacityOverFixing.Execute(gameObject, dialogPanel.gameObject, BackgroundColorFilter.BgFilterType.WARFIELD, () =>
                {
                    if (InventoryModel.IsCharacterCountAboveCapacity())
                    {
                        ShowCapacityOverFixingWindow();
                    }
                    else
                    {
                        StartCoroutine(ShowHudEnumerator());
                    }
                });
            }
            else
            {
                StartCoroutine(ShowHudEnumerator());
            }
        }

        void ShowCapacityOverFixingWindow()
        {
            // The window opens over this scene with the war field background filter.
            var overFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow>(gameObject, capacityOverDialogPrefab);
            overFixingWindow.BgColorFilterActive = true;
            overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;
            overFixingWindow.OnDialogCloseAction += () =>
            {
                // A fixed capacity returns to the normal HUD; closing the window unfixed leaves
                // for the City scene.
                if (overFixingWindow.IsFixed)
                {
                    StartCoroutine(ShowHudEnumerator());
                }
                else
                {
                    // なにもしないと復活させるウィンドウが閉じれないので、戦場選択画面に遷移させる
                    SceneSwitcher.SwitchScene(Scenes.City);
                }
            };
        }

        /// <summary>
        /// 戦場選択画面から戻ってきたときやデッキ編成画面から戻ってきたとき用の遷移遷移用に取っておいた戦場IDを取得します。
        /// </summary>
        private uint GetWarFieldIDBackFromDeckOrganize()
        {
            // Used only on the WarField restore path; a missing ID is reported as a
            // NullReferenceException rather than a default value.
            if (!scenarioSelectionSceneParameter.WarFieldID.HasValue)
            {
                throw new NullReferenceException("ScenarioSelectionSceneParameter warFieldID is not set");
            }
            return scenarioSelectionSceneParameter.WarFieldID.Value;
        }

        /// <summary>
        /// 戦場選択画面用のシナリオIDを取得します。
        /// </summary>
        private uint GetScenarioIDFromScenarioParameter()
        {
            // Used only on the Scenario restore path, with the same exception when the ID is
            // missing.
            if (!scenarioSelectionSceneParameter.ScenarioID.HasValue)
            {
                throw new NullReferenceException("ScenarioSelectionSceneParameter scenarioID is not set");
            }
            return scenarioSelectionSceneParameter.ScenarioID.Value;
        }

        private WarFieldEntranceResource GetWarFieldEntranceResourceFromDeckOrganize()
        {
            // The stored entrance resource is used when rebuilding the war field model.
            return scenarioSelectionSceneParameter.WarFieldEntranceResource;
        }

        #endregion

        #region
        /// <summary>
        /// Restores the war field list for the scenario stored in the parameter. If the list yields
        /// no selected scenario, it falls back to the HUD of the scenario top.
        /// </summary>
        private void ShowWarFieldSelectionViewEnumerator()
        {
            HudManager.ShowHeader(HudMode.EventScenario);
            // 戦場選択画面から戦場詳細画面に遷移してきたが、キャンセルして戻ってきたなど
            var scenarioID = GetScenarioIDFromScenarioParameter();
            // 戦場選択画面表示中でもタブを切り替えることが出来るようにviewModelを生成する
            limitedScenarioSelectionFacade.CreateAndDisplayImmediately(ScenarioTypeName.EventScenario, scenarioID, WarFieldEntranceResource.Stamina);
            // Set by CreateAndDisplayImmediately from the scenario ID passed just above.
            var selectedScenarioViewModel = limitedScenarioSelectionFacade.SelectedScenario;

            if (selectedScenarioViewModel != null)
            {
                // 戦場選択画面から戦場詳細画面に遷移後、キャラ編成画面のキャンセルで戻ってきた場合
                limitedScenarioSelectionFacade.HideImmediately();
                // The scenario list stays built but hidden, so the war field back button can show
                // it again.
                warFieldSelectionFacade.CreateAndDisplayImmediately(selectedScenarioViewModel);
            }
            else
            {
                // 今はありえないけど、何らかの理由でselectedScenarioViewModelが存在しない場合はイベントシナリオトップから
                StartCoroutine(ShowHudEnumerator());
            }
            
        }

        /// <summary>
        /// Rebuilds the state behind the deck selection view. The scenario list is built but hidden
        /// for back navigation, and the war field list is created with the stored war field
        /// preselected. Only if that selection resolves does the deck view open; otherwise the
        /// scene falls back to the list.
        /// </summary>
        private IEnumerator GetShowDeckSelectionViewFromDeckOrganize()
        {
            // Unguarded at the end, after either branch has run.
            TouchGuardManager.Guard("LimitedScenarioRoot.GetShowDeckSelectionViewFromDeckOrganize");
            var warFieldID = GetWarFieldIDBackFromDeckOrganize();
            var warFieldEntranceResource = GetWarFieldEntranceResourceFromDeckOrganize();
            
            // The war field model supplies the scenario ID, since the parameter on this path
            // carries only the war field ID.
            var warFieldModel = warFieldModelBuilder.BuildByWarFieldID(warFieldID, warFieldEntranceResource);

            // シナリオのviewModelはデッキには不必要だけど、返ってきたときの為に作っておく
            limitedScenarioSelectionFacade.CreateAndDisplayImmediately(ScenarioTypeName.EventScenario, warFieldModel.ScenarioID, warFieldEntranceResource);

            // 他のシナリオカテゴリの切り替え用なので、ここで作っておいて、非表示にしておく
            CreateNoEventCell();
            CreateEventResultBanner();
            limitedScenarioSelectionFacade.HideImmediately();

            var selectedScenarioViewModel = limitedScenarioSelectionFacade.SelectedScenario;
            IEnumerator createWarFieldSelectionEnumerator = warFieldSelectionFacade.CreateAndSelectCellImmediately(selectedScenarioViewModel, warFieldID);
            // Drives the nested enumerator by hand and re-yields each Current, so any waits it
            // yields still suspend this coroutine.
            while (createWarFieldSelectionEnumerator.MoveNext())
            {
                yield return createWarFieldSelectionEnumerator.Current;
            }
            
            if (warFieldSelectionFacade.SelectedWarFieldViewModel != null)
            {
                // The title fades out because the deck view replaces the list.
                deckSelectionFacade.CreateDeckSelectionView(warFieldSelectionFacade.SelectedWarFieldViewModel);
                HideTitle();
            }
            else
            {
                // If the stored battlefield no longer resolves to a selection, the scene falls
                // back to the scenario list with the title and the HUD.
                StartCoroutine(GetInitializer());
                // Shows the list that was hidden above.
                limitedScenarioSelectionFacade.Display();
                ShowTitle();
                StartCoroutine(ShowHudEnumerator());
            }

            // Runs at the end of both branches.
            TouchGuardManager.Unguard("LimitedScenarioRoot.GetShowDeckSelectionViewFromDeckOrganize");
        }
        #endregion

        #region

        public void OnTapWorldMapButton()
        {
            // Leaves directly for the world scenario scene.
            SceneSwitcher.SwitchScene(Scenes.WorldScenario);
        }


        /// <summary>
        /// This function is called by SceneRoot just before the scene change happens.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            HudManager.HideFooter();
            HudManager.SetCameraActive(true);
            
            // Releases every cached resource, including the background texture loaded in
            // LoadResources.
            CachedResourceManager.Instance.ResourceCache.DisposeAllResources();
        }
        #endregion

        private ScenarioSelectionSceneParameter GetSceneParameter()
        {
            // Both branches return the fetched value, so callers see null when no parameter was
            // passed.
            var param = SceneSwitcher.GetAndDestroyParam<ScenarioSelectionSceneParameter>();
            if (param == null)
            {
                return null;
            }
        	return param;
        }

        private IEnumerator ShowHudEnumerator()
        {
            TouchGuardManager.Guard("LimitedScenarioRoot.ShowHudEnumerator");
            // Waits one frame at a time until OnSceneTransitionFinished sets the flag.
            while (!isTransitionFinished)
            {
                yield return null;
            }
            HudManager.ShowHeader(HudMode.EventScenario);
            HudManager.ShowFooter(HudMode.EventScenario);
            // Registers this root so the back key reaches Back, which pops it again.
            HistoryManager.PushBackableElem(this);

            // Progresses the tutorial once the event portal is open.
            Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.EventPortalOpen);
            TouchGuardManager.Unguard("LimitedScenarioRoot.ShowHudEnumerator");
        }

        private void OnWarFieldBackButtonTapped()
        {
            HudManager.ShowFooter(HudMode.EventScenario, false);
            // Going back from the war field list shows the scenario list again.
            limitedScenarioSelectionFacade.Display();
        }

        private void OnDeckSelectionViewBackButtonTapped()
        {
            ShowTitle();
            // Going back from deck selection restores the title and the war field list.
            warFieldSelectionFacade.DisplayFromDeckSelection();
        }

        private void OnGoToWarFieldButtonTapped()
        {
            AbstractWarFieldViewModel selectedWarFieldModel = warFieldSelectionFacade.SelectedWarFieldViewModel;
            
            // Example: an opening ID of 0 switches straight to WarField; any other ID except
            // InvalidScenarioOpeningID plays the opening first, and OnEndScenarioOpening switches
            // scenes afterwards.
            if (selectedWarFieldModel.ScenarioOpeningID == 0 ||
                selectedWarFieldModel.ScenarioOpeningID == InvalidScenarioOpeningID)
            {
                SceneSwitcher.SwitchScene(Scenes.WarField);
                return;
            }

            StartCoroutine(ShowScenarioOpening(selectedWarFieldModel));
        }

        /// <summary>
        /// シナリオオープニング演出を起動します。
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowScenarioOpening(AbstractWarFieldViewModel selectedWarFieldModel)
        {
            Debug.Log("ScenarioOpening...:" + selectedWarFieldModel.Title);
            
            TouchGuardManager.Guard("EventScenarioRoot.ShowScenarioOpening");

            // バンクのロード
            IList<string> bgm = GetScenarioOpeningBGM(selectedWarFieldModel);
            // bgm[0] is the bank name and bgm[1] the event name, as built by
            // GetScenarioOpeningBGM.
            DeALAudio.Instance.LoadBank(bgm[0]);

            // イベントスケジュラで再生中のBGMがあれば、ここで停止
            DeALAudioPlayer dealAudioPlayer = GetComponent<DeALAudioPlayer>();
            AudioEvent audioEvent = dealAudioPlayer.AudioEvent;
            // Only stops BGM if the player on this GameObject has an event.
            if (audioEvent != null)
            {
                audioEvent.Stop(0.06f);
            }

            // Together with the poll below, the opening starts no sooner than one second after the
            // bank load begins.
            yield return new WaitForSeconds(1);

            // バンクのロードが終わったら、シナリオオープニング画面を開く
            while (!DeALAudio.Instance.IsBankLoaded(bgm[0]))
            {
                yield return null;
            }

            goScenarioOpeningLayout = NGUITools.AddChild(gameObject, scenarioOpeningLayout);
            var soController = goScenarioOpeningLayout.GetComponent<ScenarioOpeningController>();
            // Subscribed before Initialize and Play so the end of the animation is always handled.
            soController.EndAnimation += (viewModel) =>
            {
                OnEndScenarioOpening(viewModel);
            };
            soController.Initialize(selectedWarFieldModel);

            yield return null;

            // Kept so OnEndScenarioOpening can stop this BGM.
            aeScenarioOpening = DeALAudio.Instance.Play(bgm[0], bgm[1]);
            soController.Play();

            TouchGuardManager.Unguard("EventScenarioRoot.ShowScenarioOpening");
        }

        /// <summary>
        /// シナリオオープニング演出のBGMバンク名・BGMイベント名を返します。
        /// </summary>
        /// <returns>The scenario opening D. eal.</returns>
        private IList<string> GetScenarioOpeningBGM(AbstractWarFieldViewModel selectedWarFieldModel)
        {
            // Called again in OnEndScenarioOpening to find the bank to unload.
            var scenarioModel = scenarioModelBuilder.BuildByScenarioID(selectedWarFieldModel.Model.ScenarioID,
                                                                       selectedWarFieldModel.Model.WarFieldEntranceResource);

            // Example: a bank name with an empty event name falls back to the default pair.
            if (scenarioModel != null && 
                !string.IsNullOrEmpty(scenarioModel.BgmBankName) && 
                !string.IsNullOrEmpty(scenarioModel.BgmEventName))
            {
                return new List<string>
                {
                    scenarioModel.BgmBankName,
                    scenarioModel.BgmEventName
                };
            }
            else
            {
                // 指定されたシナリオにBGMの指定がなければデフォルトのBGMを再生
                return new List<string>
                {
                    "ScenarioSelectBGM",
                    "BGM_05"
                };
            }
        }

        /// <summary>
        /// シナリオオープニング終了時にシナリオ開始演出開始時に停止した候補BGMを再開させます。
        /// </summary>
        private void OnEndScenarioOpening(AbstractWarFieldViewModel warFieldViewModel)
        {
            // シナリオオープニング演出のBGMを停止
            if (aeScenarioOpening != null)
            {
                aeScenarioOpening.Stop();
                // Cleared so a second end call does not stop the event again.
                aeScenarioOpening = null;
            }

            // バンクのアンロード
            IList<string> bgm = GetScenarioOpeningBGM(warFieldViewModel);

            // Unloads the bank that ShowScenarioOpening loaded.
            DeALAudio.Instance.UnloadBank(bgm[0]);

            // 次の画面に遷移
            SceneSwitcher.SwitchScene(Scenes.WarField);
        }

        private void OnScenarioSelected(LimitedScenarioViewModel scenarioViewModel)
        {
            // The schedule master is looked up by its type name and filtered to Normal-target
            // entries for this scenario.
            ScenarioScheduleMaster schedule = (ScenarioScheduleMaster)HeapManager.Get(typeof(ScenarioScheduleMaster).ToString());
            List<ScenarioScheduleMasterEntry> masters = schedule.FindByScenarioIDAndScheduleTarget(scenarioViewModel.ID, ScheduleTarget.Normal);

            bool checkRouteSwitch = true;

            // Only the first entry is examined. NPC, PvP and rank match events leave for their own
            // scenes. No entries or any other type opens the war field list.
            if (masters.Count > 0) // イベント期間が終了してたらシナリオに入らせてない
            {
                ScenarioScheduleMasterEntry scheduleEntry = masters[0];
                switch (scheduleEntry.Type)
                {
                    case TimeLimitationType.NPCEvent:
                        SceneSwitcher.SwitchScene(Scenes.NpcWarField);
                        checkRouteSwitch = false;
                        break;

                    case TimeLimitationType.PvpEvent:
                        SceneSwitcher.SwitchScene(Scenes.Pvp);
                        checkRouteSwitch = false;
                        break;

                    case TimeLimitationType.RankMatchEvent:
                        SceneSwitcher.SwitchScene(Scenes.RankMatch);
                        checkRouteSwitch = false;
                        break;
                }
            }

            if(checkRouteSwitch)
            {
                warFieldSelectionFacade.CreateAndDisplay(scenarioViewModel);
            }
        }

        /// <summary>
        /// 戦場が存在しないことを示すセルを生成します。
        /// </summary>
        private void CreateNoEventCell()
        {
            // The empty-state cell is added only when the facade has no limited scenario.
            if (limitedScenarioSelectionFacade.HasLimitedScenario())
            {
                return;
            }

            limitedScenarioSelectionFacade.CreateCell(noEventCellPrefab);
        }

        private void CreateEventResultBanner()
        {
            var latestResult = eventScheduleBuilder.GetLatestHasEventResultInMoratoriumEventSchedule();
            // No result in the moratorium schedule means no banner.
            if (latestResult == null) return;
            var bannerGameObject = limitedScenarioSelectionFacade.CreateCell(eventResultCellPrefab);
            // The banner's controller receives the result it should show.
            bannerGameObject.GetComponent<EventResultBannerController>().Initialize(latestResult);
        }

        private void OnWarFieldSelected(AbstractWarFieldViewModel warFieldViewModel)
        {
            HideTitle();
            // Selecting a war field fades the title out and opens deck selection for it.
            deckSelectionFacade.CreateDeckSelectionView(warFieldViewModel);
        }

        private void ShowTitle()
        {
            // Fades the title to full opacity over 0.2 seconds.
            TweenAlpha.Begin(titleGameObject, 0.2f, 1);
        }

        private void HideTitle()
        {
            // Fades the title over 0.2 seconds to an alpha of 0.01, not 0.
            TweenAlpha.Begin(titleGameObject, 0.2f, 0.01f);
        }

        #region IBackKeyAcceptable
        /// <summary>
        /// シーン内の戻る処理を統一するためのメソッド
        /// </summary>
        public void Back()
        {
            // 履歴から自身を削除
            HistoryManager.PopBackableElem();
            // footerの「ノルン画面へ」の遷移処理を呼ぶ
            HudManager.Footer.OnClickGoToCityButton();
        }
        #endregion
    }
}
