/*
 * Runs the character enhancement screen. It builds the user's character models, decks, a
 * per-character map of whether each can evolve, and a scheduled enhancement facade. It then drives
 * the initializers of three inner scenes (base select, enhance, enhance effect) and hooks their
 * events to the handlers here. Moves between inner scenes go through SwitchScene, which runs the
 * outgoing scene's closer and the incoming scene's opener in parallel while the timeline and
 * resource loading are suspended. Dialogs are added as children of one shared dialogPanel, which
 * fades in and out. Startup waits for every audio bank before playing BGM and entering the select
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Deck;
using Landetix.Model.Character;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.Character.Evolution;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Tutorial;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Character.CharacterType;
using Landetix.GameComponent.CharacterEnhancement.InnerScene;
using Landetix.GameComponent.CharacterReinforce.InnerScene;

namespace Landetix.SceneRoot {
    /// <summary>
    /// Serialized references are assigned in the inspector. Nothing runs until the base class calls
    /// Initialize, which starts GetInitializer.
    /// </summary>
    public class CharacterEnhancementRoot : SceneRoot {
        [SerializeField]
        private UITexture background;
        [SerializeField]
        private CharacterEnhanceBaseSelectScene characterSelectScene;
        [SerializeField]
        private CharacterEnhanceScene characterEnhanceScene;
        [SerializeField]
        private CharacterEnhanceEffectScene characterEnhanceEffectScene;
        /// <summary>
        /// These four dummy list controllers are initialized only when the user owns at least one
        /// character, using a protected copy rebuilt from the first character's ID. Per the
        /// existing comment in GetInitializer, they provide the data needed for the initial
        /// position of the character display frames.
        /// </summary>
        [SerializeField]
        private ListUserCharacterController dummyCharacterControllerForBase;
        [SerializeField]
        private ListDetailedUserCharacterController dummyDetailedCharacterControllerForBase;
        [SerializeField]
        private ListUserCharacterController dummyCharacterControllerForCandidates;
        [SerializeField]
        private ListDetailedUserCharacterController dummyDetailedCharacterControllerForCandidates;
        /// <summary>
        /// Only its GetTimingInfo method is used, passed as a delegate to the enhance effect
        /// scene's initializer.
        /// </summary>
        [SerializeField]
        private UISwitchingLabel switchTimingLabel;
        /// <summary>
        /// Shared parent for every dialog and detail view opened here. Awake hides it with HideByZ,
        /// ShowDialogPanel brings it to z 0 with a fade-in, and HideDialogPanel fades it out before
        /// hiding it again with the same z value.
        /// </summary>
        [SerializeField]
        private UIPanel dialogPanel;
        [SerializeField]
        private GameObject characterDetailPrefab;
        [SerializeField]
        private GameObject characterTypeDialogPrefab;
        [SerializeField]
        private GameObject characterTypeChangeConfirmDialogPrefab;
        /// <summary>
        /// Its AllAudioBankLoaded event sets allBankLoaded. GetInitializer polls that flag before
        /// starting BGM and the first inner scene.
        /// </summary>
        [SerializeField]
        private DeALAudioBankLoader audioBankLoader;

        /// <summary>
        /// Shared with every inner scene and dummy controller. BaseTime is set at the start of
        /// GetInitializer, and the timeline is suspended for the length of each scene switch.
        /// </summary>
        private TimeLine timeLine = new TimeLine();
        /// <summary>
        /// Stays null until the first switch completes, because it is assigned only at the end of
        /// EnterSceneProcess. Until then SwitchSceneProcess runs no exit step.
        /// </summary>
        private IInnerScene currentScene;
        private IResourceCache resourceCache;

        private DecksModel decks;
        /// <summary>
        /// Passed to the select and enhance scene initializers. RemoveDisposedUserCharacters prunes
        /// it in place after an enhancement, and its Count feeds the character number labels.
        /// </summary>
        private IList<UserCharacterModel> userCharacters;

        private UserCharacterBuilder userCharacterBuilder;
        private EvolutionFacade evolutionFacade;
        private EnhancementFacade enhancementFacade;
        /// <summary>
        /// Maps a character InstanceID to whether the evolution facade reports it can evolve. It is
        /// built once at startup and handed to the select scene.
        /// </summary>
        private IDictionary<uint, bool> evolutionMap;

        private bool allBankLoaded;

        private UserModel userModel;

        /// <summary>
        /// Hiding the panel first keeps an empty dialog layer out of view. Subscribing here, before
        /// Initialize starts polling, ensures a bank-loaded event raised during startup still sets
        /// the flag.
        /// </summary>
        void Awake()
        {
            dialogPanel.gameObject.HideByZ(-10000.0f);

            audioBankLoader.AllAudioBankLoaded += this.AllBankLoaded;
        }

        /// <summary>
        /// Lets the active inner scene run its exit notification when the root is destroyed. Its
        /// closer coroutine is not run on this path.
        /// </summary>
        void OnDestroy()
        {
            if (currentScene != null)
                currentScene.ExittedScene();
        }

        /// <summary>
        /// Drops queued loads and every cached resource when this scene starts unloading.
        /// </summary>
        protected override void OnSceneUnloadStarted()
        {
            CachedResourceManager.Instance.DisposeAllQueue();
            CachedResourceManager.Instance.DisposeAllResource();
        }

        /// <summary>
        /// The coroutine runs on this MonoBehaviour, so it stops if the root's GameObject is
        /// destroyed or deactivated.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.StartCoroutine(GetInitializer());
        }

        /// <summary>
        /// Setup order matters here. Characters, decks and the evolution map must exist before the
        /// inner scene initializers receive them. Event handlers are attached only after each
        /// initializer has finished. The first scene is entered only once audio banks are loaded.
        /// </summary>
        private IEnumerator GetInitializer()
        {
            timeLine.BaseTime = Time.time;
            resourceCache = CachedResourceManager.Instance.ResourceCache;

            userCharacterBuilder = new UserCharacterBuilder();
            userCharacters = userCharacterBuilder.BuildAll();
            evolutionFacade = new EvolutionFacade();
            enhancementFacade = new EnhancementFacadeBuilder().BuildScheduled();
            // ResetEvolutionMap relies on userCharacters and evolutionFacade being built on the
            // lines above.
            ResetDecks();
            ResetEvolutionMap();

            userModel = ModelFacade.Get<UserModel>();

            // ヘッダーとフッターの座標をリセットする
            HudManager.ResetAnchors();
            // フッターを表示する
            HudManager.ShowFooter(HudMode.CharacterEnhancement, false);

            // 背景の設定
            var texture = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground.png");
            var mask = resourceCache.GetResource<Texture>("Textures/CharacterReinforce/ReinforceBackground_mask.png");
            background.mainTexture = texture;
            // Copying the material lets the main and mask textures be set on this UITexture alone,
            // without changing the shared material asset.
            var material = new Material(background.material);
            material.SetTexture("_MainTex", texture);
            material.SetTexture("_MaskTex", mask);
            background.material = material;

            // Yields one frame after the HUD and background setup, before the heavy inner scene
            // initialization.
            yield return null;

            // Each initializer is stepped to completion with an empty MoveNext loop inside this
            // frame. Values it yields are discarded, so they cause no frame waits.
            var selectSceneInitializer = characterSelectScene.GetInitializer(resourceCache,
                                                                             enhancementFacade,
                                                                             userCharacters,
                                                                             decks,
                                                                             evolutionMap,
                                                                             timeLine);
            while (selectSceneInitializer.MoveNext());
            characterSelectScene.BackButtonTapped += BackButtonTappedOnSelectCharacterScene;
            characterSelectScene.EnhanceButtonTapped += EnhanceButtonTappedOnSelectCharacterScene;
            characterSelectScene.ShowingCharacterDetail += ShowCharacterDetail;
            characterSelectScene.ShowingCharacterTypeConfirmDialog += ShowCharacterTypeConfirmDialog;
            characterSelectScene.ShowingCharacterTypeChangeDialog += ShowCharacterTypeChangeDialog;

            // The enhance scene also receives an auto material selection strategy. The select
            // scene instead gets the evolution map.
            var enhanceInitializer = characterEnhanceScene.GetInitializer(resourceCache,
                                                                          enhancementFacade,
                                                                          userCharacters,
                                                                          decks,
                                                                          timeLine,
                                                                          new EnhancementDefaultAutoMaterialSelectionStrategy());
            while (enhanceInitializer.MoveNext());
            characterEnhanceScene.BackButtonTapped += BackButtonTappedOnCharacterEnhanceScene;
            characterEnhanceScene.CharacterEnhanced += CharacterEnhancedOnCharacterEnhanceScene;
            characterEnhanceScene.ShowingDialog += ShowDialogPanel;
            characterEnhanceScene.HidingDialog += HideDialogPanel;
            characterEnhanceScene.ShowingCharacterDetail += ShowCharacterDetail;
            characterEnhanceScene.ShowingCharacterTypeConfirmDialog += ShowCharacterTypeConfirmDialog;
            characterEnhanceScene.ShowingCharacterTypeChangeDialog += ShowCharacterTypeChangeDialog;

            var enhanceEffectInitializer = characterEnhanceEffectScene.GetInitializer(resourceCache,
                                                                                      switchTimingLabel.GetTimingInfo);
            while (enhanceEffectInitializer.MoveNext());
            // When the effect scene finishes, control returns to the enhance scene for the same
            // base character.
            characterEnhanceEffectScene.Finished += TappedOnCharacterEnhancementEffectScene;

            // Cross-wiring: each scene's transition predicate is the other scene's check method.
            // Both scenes must already be initialized when these assignments run.
            characterSelectScene.isAbleToTransitToCharacterBaseSelectScene = characterEnhanceScene.IsAbleToTransitToCharacterBaseSelectScene;
            characterEnhanceScene.isAbleToTransitToCharacterEnhanceScene = characterSelectScene.IsAbleToTransitToCharacterEnhanceScene;

            // キャラクター表示枠の初期位置作成に必要なデータの作成
            if (userCharacters.Count >= 1) {
                // データの作成
                var userCharacterData = new UserCharacterDataEntry(userCharacters[0].CharacterID);
                // Builds a fresh model from a data entry carrying only the first character's
                // CharacterID, rather than reusing the list entry. It is marked protected before
                // any controller sees it.
                var userCharacter = new UserCharacterBuilder().BuildByUserCharacterData(userCharacterData);
                userCharacter.IsProtected = true;

                // ベース選択
                dummyCharacterControllerForBase.IsOrganizedInDeck = true;
                // IsOrganizedInDeck is set before the initializer runs so the dummy is built in
                // its in-deck state. The same setup is repeated for the material candidates list
                // below.
                var dummyCharacterControllerForBaseInitializer = dummyCharacterControllerForBase.GetInitializer(resourceCache, userCharacter, timeLine);
                while (dummyCharacterControllerForBaseInitializer.MoveNext());
                var dummyDetailedCharacterControllerForBaseInitializer = dummyDetailedCharacterControllerForBase.GetInitializer(timeLine);
                while (dummyDetailedCharacterControllerForBaseInitializer.MoveNext());

                // 素材選択
                dummyCharacterControllerForCandidates.IsOrganizedInDeck = true;
                var dummyCharacterControllerForCandidatesInitializer = dummyCharacterControllerForCandidates.GetInitializer(resourceCache, userCharacter, timeLine);
                while (dummyCharacterControllerForCandidatesInitializer.MoveNext());
                var dummyDetailedControllerForCandidatesInitializer = dummyDetailedCharacterControllerForCandidates.GetInitializer(timeLine);
                while (dummyDetailedControllerForCandidatesInitializer.MoveNext());
            }

            // Runs after both scenes are initialized, since each scene receives its label update.
            UpdateCharacterNumLabel();

            while (!allBankLoaded) yield return null;

            // Reached only after AllBankLoaded has fired, so the BGM bank is available.
            DeALAudio.Instance.Play("CommonNormalBGM", "BGM", null);

			Debug.Log("TutorialID.FirstEnhanceOpen");
			// The tutorial is prepared before the first scene switch, so the select scene opens
			// with it ready.
			TutorialDirector.Instance.PrepareFirstTime(TutorialID.FirstEnhanceOpen);
			EnterCharacterSelectScene();
        }

        /// <summary>
        /// Sends the user model's CharacterNum and the number of characters currently in the local
        /// list, both cast to uint, to both scenes. After an enhancement consumes two materials,
        /// for example, the list count drops by two once the disposed models are pruned.
        /// </summary>
        private void UpdateCharacterNumLabel()
        {
            characterSelectScene.UpdateCharacterNumLabel((uint)userModel.CharacterNum, (uint)userCharacters.Count);
            characterEnhanceScene.UpdateCharacterNumLabel((uint)userModel.CharacterNum, (uint)userCharacters.Count);
        }

        /// <summary>
        /// Suspends the shared timeline and cached resource loading while inner scenes are torn
        /// down and built. ExittedHighLoadMode undoes both.
        /// </summary>
        private void EnteredHighLoadMode()
        {
            timeLine.Suspend();
            CachedResourceManager.Instance.SuspendLoading();
        }

        private void ExittedHighLoadMode()
        {
            timeLine.Resume();
            CachedResourceManager.Instance.ResumeLoading();
        }

        /// <summary>
        /// Touch input stays guarded under a fixed key from the start of the switch until the
        /// coroutine's finalizer runs. The optional callback runs just before the guard is
        /// released.
        /// </summary>
        private void SwitchScene(IInnerScene scene, Action callback)
        {
            const string key = "CharacterEnhancementRoot.SwitchScene";
            TouchGuardManager.Guard(key);

            Action finalizer = () => {
                if (callback != null)
                    callback();

                TouchGuardManager.Unguard(key);
            };
            CoroutineManager.Instance.StartCoroutine(SwitchSceneProcess(scene), finalizer);
        }

        /// <summary>
        /// On the first switch currentScene is null, so only the enter step runs. Otherwise the
        /// outgoing closer and the incoming opener advance together, one step per frame, until both
        /// finish.
        /// </summary>
        private IEnumerator SwitchSceneProcess(IInnerScene scene)
        {
            EnteredHighLoadMode();

            // 遷移前と遷移後のシーンの破棄と初期化を並列で実行する
            IList<IEnumerator> coroutines = new List<IEnumerator>();
            // The current scene is passed as an argument because EnterSceneProcess replaces the
            // field when it completes.
            if (currentScene != null)
                coroutines.Add(ExitSceneProcess(currentScene, scene));
            coroutines.Add(EnterSceneProcess(currentScene, scene));
            var processes = Enumerator.GetParallelized(coroutines);

            while (processes.MoveNext())
                yield return null;

            // A full collection is forced while loading is still suspended, after the outgoing
            // scene has released its objects.
            GC.Collect();

            ExittedHighLoadMode();
        }

        /// <summary>
        /// Notifications bracket the closer: ExittingScene first, then the closer, which is given
        /// the next scene, and ExittedScene only after the closer is exhausted. The closer's
        /// yielded values are passed through to the parallel runner.
        /// </summary>
        private IEnumerator ExitSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
        {
            currentScene.ExittingScene();

            var finalizer = currentScene.GetCloser(nextScene);
            while (finalizer.MoveNext())
                yield return finalizer.Current;

            currentScene.ExittedScene();
        }

        /// <summary>
        /// Mirrors ExitSceneProcess. The opener is given the previous scene, which is null on the
        /// first switch.
        /// </summary>
        private IEnumerator EnterSceneProcess(IInnerScene currentScene, IInnerScene nextScene)
        {
            nextScene.EnteringScene();

            var initializer = nextScene.GetOpener(currentScene);
            while (initializer.MoveNext())
                yield return initializer.Current;

            nextScene.EnteredScene();

            // このタイミングで代入を行わないと、
            // 再生中のシーンがExitするべきシーンだと判断してしまう。
            this.currentScene = nextScene;
        }

        private void EnterCharacterSelectScene()
        {
            SwitchScene(characterSelectScene, null);
        }

        /// <summary>
        /// Parameters are set before the switch, so the enhance scene's opener already sees the
        /// chosen base character and the decks.
        /// </summary>
        private void EnterCharacterEnhanceScene(IUserCharacter userCharacter)
        {
            characterEnhanceScene.SetSceneParams(userCharacter, decks);

            SwitchScene(characterEnhanceScene, null);
        }

        /// <summary>
        /// The effect scene receives the predicate built in
        /// CharacterEnhancedOnCharacterEnhanceScene and evaluates it itself to decide when it may
        /// proceed.
        /// </summary>
        private void EnterCharacterEnhanceEffectScene(EnhancementResult enhancementResult, Func<bool> isQualifiedToGoEffectScene)
        {
            characterEnhanceEffectScene.SetSceneParams(enhancementResult, isQualifiedToGoEffectScene);

            SwitchScene(characterEnhanceEffectScene, null);
        }

        /// <summary>
        /// Leaving from the select scene exits the whole enhancement screen to the City scene, not
        /// to another inner scene.
        /// </summary>
        private void BackButtonTappedOnSelectCharacterScene()
        {
            SceneSwitcher.SwitchScene(Scenes.City);
        }

        private void BackButtonTappedOnCharacterEnhanceScene()
        {
            EnterCharacterSelectScene();
        }

        /// <summary>
        /// When the base character is already at maximum enhancement level and its active skill is
        /// at maximum level, an alert is shown and no switch happens. In every other case,
        /// including only one of the two being at maximum, the enhance scene opens.
        /// </summary>
        private void EnhanceButtonTappedOnSelectCharacterScene()
        {
            if (characterSelectScene.UserCharacter.IsCharacterAtEnhancementLevelMax
                && characterSelectScene.UserCharacter.IsActiveSkillAtMaxLevel) {
                // The panel is shown first so the alert becomes a child of the visible, faded-in
                // layer. Both alert callbacks fade the panel out again.
                ShowDialogPanel();
                AlertDialog.OpenOk(dialogPanel.gameObject.transform,
                                   string.Empty,
                                   TeldaRel.Localize.Text.Get("character_reinforce.ui.already_enhanced_enough"),
                                   HideDialogPanel, true, HideDialogPanel);
            } else {
                EnterCharacterEnhanceScene(characterSelectScene.UserCharacter);
            }
        }

        private void BackButtonTappedOnCharacterEvolutionScene()
        {
            EnterCharacterSelectScene();
        }

        /// <summary>
        /// Consumed materials are removed from the lists and the disposed models are pruned before
        /// the labels are updated. Dirty data is then saved, and the effect scene is entered with a
        /// predicate on that save.
        /// </summary>
        private void CharacterEnhancedOnCharacterEnhanceScene(EnhancementResult enhancementResult)
        {
            // 素材キャラクターを除外
            characterSelectScene.RemoveUserCharactersFromList(enhancementResult.MaterialUserCharacterIDs);
            characterEnhanceScene.RemoveAllUserCharactersFromList();
            RemoveDisposedUserCharacters();
            // リストの表示位置をリセットする
            characterSelectScene.ResetCharactersGridPosition();

            UpdateCharacterNumLabel();

            // The lambda captures the transaction and is evaluated lazily. It returns true only
            // after the save has finished and succeeded.
            var transaction = HeapManager.UpdateDirtyDao();
            Func<bool> isQualifiedToGoEffectScene = () => transaction.IsDone && transaction.IsSuccess;

            // Records whether this enhancement matured the character type, under a fixed key, for
            // later reading through HeapManager.
            HeapManager.Add("CharacterEnhancementRoot.ShouldShowCharacterTypeChangeDialog",
                            enhancementResult.IsMaturedInThisEnhancement);
            EnterCharacterEnhanceEffectScene(enhancementResult, isQualifiedToGoEffectScene);
        }

        private void TappedOnCharacterEnhancementEffectScene()
        {
            EnterCharacterEnhanceScene(characterSelectScene.UserCharacter);
        }

        private void TappedOnCharacterEvolutionEffectScene()
        {
            EnterCharacterSelectScene();
        }

        /// <summary>
        /// Disposed models are collected first and removed afterwards, so the list is not modified
        /// while it is being enumerated.
        /// </summary>
        private void RemoveDisposedUserCharacters()
        {
            var disposedUserCharacters = new List<UserCharacterModel>();
            foreach (var userCharacter in userCharacters) {
                if (userCharacter.IsDisposed)
                    disposedUserCharacters.Add(userCharacter);
            }
            foreach (var disposedUserCharacter in disposedUserCharacters)
                userCharacters.Remove(disposedUserCharacter);
        }

        /// <summary>
        /// Rebuilds the decks model from every user deck. The select and enhance scenes receive it,
        /// and EnterCharacterEnhanceScene passes it again.
        /// </summary>
        private void ResetDecks()
        {
            var userDecks = new UserDeckModelBuilder().BuildAll();
            decks = new DecksBuilder().BuildByDeckMap(userDecks);
        }

        /// <summary>
        /// Reuses the single evolution facade by pointing it at each character in turn, so
        /// afterwards the facade's base is the last character in the list. A repeated InstanceID
        /// keeps the value from its last occurrence.
        /// </summary>
        private void ResetEvolutionMap()
        {
            evolutionMap = new Dictionary<uint, bool>();
            foreach (var u in userCharacters) {
                evolutionFacade.SetBaseCharacter(u.InstanceID);
                evolutionMap[u.InstanceID] = evolutionFacade.IsAbleToEvolve;
                if (evolutionMap[u.InstanceID]) {
                    Debug.LogWarning("eble to evolve!");
                }
            }
        }

        private void ShowDialogPanel()
        {
            ShowDialogPanel(null);
        }

        /// <summary>
        /// Touch is guarded during the 0.1-second fade-in. The callback runs, the tween component
        /// is destroyed and the guard is released, all when the fade finishes.
        /// </summary>
        private void ShowDialogPanel(Action callback)
        {
            var key = "CharacterEnhancementRoot.ShowDialogPanel";
            TouchGuardManager.Guard(key);

            dialogPanel.gameObject.ShowByZ(0.0f);

            // Alpha is reset to 0 so every fade-in starts from fully transparent, even if a
            // fade-out was left unfinished.
            dialogPanel.alpha = 0.0f;
            var tween = TweenAlpha.Begin(dialogPanel.gameObject, 0.1f, 1.0f);
            EventDelegate.Set(tween.onFinished, () => {
                if (callback != null)
                    callback();

                UnityEngine.Object.Destroy(tween);

                TouchGuardManager.Unguard(key);
            });
        }

        /// <summary>
        /// Unlike ShowDialogPanel this takes no touch guard, and the panel is moved out of view
        /// only after the fade completes.
        /// </summary>
        private void HideDialogPanel()
        {
            var tween = TweenAlpha.Begin(dialogPanel.gameObject, 0.1f, 0.0f);
            EventDelegate.Set(tween.onFinished, () => {
                dialogPanel.gameObject.HideByZ(-10000.0f);
                UnityEngine.Object.Destroy(tween);
            });
        }

        private void AllBankLoaded()
        {
            allBankLoaded = true;
        }

        /// <summary>
        /// A null character returns silently, before the sound plays and before the panel is shown.
        /// </summary>
        private void ShowCharacterDetail(IUserCharacter userCharacter, bool showProtectButton)
        {
            if (userCharacter == null)
                return;

            DeALAudio.Instance.Play("CommonUISE", "Okay", null);

            ShowDialogPanel();
            var detailObject = dialogPanel.gameObject.AddChild(characterDetailPrefab);
            var detailController = detailObject.GetComponent<CharacterDetailController>();
            // The option is either the protection-button show type or 0, which adds no options.
            uint option = showProtectButton ? (uint)CharacterDetailController.ShowType.PROTECTION_BUTTON : 0;
            detailController.IsUnloadTexture = true;
            detailController.Initialize(userCharacter, option);
            // Placed one depth above the panel so the detail view draws over it.
            detailController.SetPanelDepth(dialogPanel.depth + 1);
            detailController.Closing += CloseCharacterDetail;
        }

        /// <summary>
        /// Refreshes both scenes' list views before fading the panel out.
        /// </summary>
        private void CloseCharacterDetail()
        {
            characterSelectScene.UpdateListCharacterView();
            characterEnhanceScene.UpdateListCharacterView();
            HideDialogPanel();
        }

        /// <summary>
        /// Every potential type is shown enabled. Each gets Matured, Maturing or NotMatured status,
        /// and only a Maturing entry is focused. The current type model's entry and the
        /// CharacterTypeID entry are passed separately; either stays null if no entry matches.
        /// </summary>
        private void ShowCharacterTypeConfirmDialog(IUserCharacter userCharacter)
        {
            IList<CharacterTypeModel> possiblePotentialCharacterTypes = enhancementFacade.PossiblePotentialCharacterTypes;

            IList<ICharacterTypeViewModel> viewModels = new List<ICharacterTypeViewModel>();
            ICharacterTypeViewModel maturedViewModel = null;
            ICharacterTypeViewModel confirmViewModel = null;

            foreach (CharacterTypeModel possibleCharacterType in possiblePotentialCharacterTypes) {
                CharacterTypeViewModel viewModel = new CharacterTypeViewModel(possibleCharacterType);
                viewModel.IsEnabled = true;

                // Matured is checked first, so a type that is both matured and current shows as
                // Matured and is not focused.
                if (userCharacter.MaturedCharacterTypeIDs.Contains(possibleCharacterType.ID)) {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.Matured;
                } else if (userCharacter.CurrentCharacterTypeID == possibleCharacterType.ID) {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.Maturing;
                } else {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.NotMatured;
                }
                viewModel.IsFocused = viewModel.MatureStatus == CharacterTypeMatureStatus.Maturing;

                if (viewModel.ID == userCharacter.CurrentCharacterTypeModel.ID)
                    maturedViewModel = viewModel;
                if (viewModel.ID == userCharacter.CharacterTypeID)
                    confirmViewModel = viewModel;

                viewModels.Add(viewModel);
            }

            ShowDialogPanel();

            var dialogObject = dialogPanel.gameObject.AddChild(characterTypeDialogPrefab);
            var dialogController = dialogObject.GetComponent<CharacterTypeConfirmDialogController>();
            dialogController.Closed += CloseCharacterTypeConfirmDialog;
            dialogController.Open(confirmViewModel, viewModels, maturedViewModel);
        }

        private void CloseCharacterTypeConfirmDialog()
        {
            HideDialogPanel();
        }

        /// <summary>
        /// Status is worked out the same way as in ShowCharacterTypeConfirmDialog. Here an entry is
        /// enabled only when it is also in PossibleCharacterTypes or is the current type. For
        /// example, with potential types {1,2,3}, possible types {2} and current type 1, entries 1
        /// and 2 are enabled and 3 is not.
        /// </summary>
        private void ShowCharacterTypeChangeDialog(IUserCharacter userCharacter)
        {
            IList<CharacterTypeModel> possiblePotentialCharacterTypes = enhancementFacade.PossiblePotentialCharacterTypes;
            IList<CharacterTypeModel> possibleCharacterTypes = enhancementFacade.PossibleCharacterTypes;

            IList<ICharacterTypeViewModel> viewModels = new List<ICharacterTypeViewModel>();
            ICharacterTypeViewModel maturedViewModel = null;
            ICharacterTypeViewModel confirmViewModel = null;

            // データ表示
            foreach (CharacterTypeModel possibleCharacterType in possiblePotentialCharacterTypes) {
                CharacterTypeViewModel viewModel = new CharacterTypeViewModel(possibleCharacterType);

                if (userCharacter.MaturedCharacterTypeIDs.Contains(possibleCharacterType.ID)) {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.Matured;
                } else if (userCharacter.CurrentCharacterTypeID == possibleCharacterType.ID) {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.Maturing;
                } else {
                    viewModel.MatureStatus = CharacterTypeMatureStatus.NotMatured;
                }

                viewModel.IsEnabled = false;
                viewModel.IsFocused = viewModel.MatureStatus == CharacterTypeMatureStatus.Maturing;

                // Linear scan that only ever switches IsEnabled on, so a later non-matching entry
                // cannot disable it again.
                foreach (CharacterTypeModel possibleViewModel in possibleCharacterTypes) {
                    if (possibleViewModel.ID == possibleCharacterType.ID) {
                        viewModel.IsEnabled = true;
                    }
                }

                // The current type is always enabled, even when it is absent from
                // PossibleCharacterTypes.
                if (viewModel.ID == userCharacter.CurrentCharacterTypeModel.ID) {
                    maturedViewModel = viewModel;
                    viewModel.IsEnabled = true;
                }
                if (viewModel.ID == userCharacter.CharacterTypeID)
                    confirmViewModel = viewModel;

                viewModels.Add(viewModel);
            }

            ShowDialogPanel();

            // ダイアログボックス表示制御
            var dialogObject = dialogPanel.gameObject.AddChild(characterTypeDialogPrefab);
            var dialogController = dialogObject.GetComponent<CharacterTypeChangeDialogController>();
            
            // Holds the choice from ChangeButtonTapped until the dialog closes. A close with no
            // choice fades the panel out. A close after a choice keeps the panel up and opens the
            // change confirmation, with the before entry built from the current type.
            ICharacterTypeViewModel selectedViewModel = null;
            dialogController.ChangeButtonTapped += delegate(ICharacterTypeViewModel tmpViewModel) {
                selectedViewModel = tmpViewModel;
            };
            dialogController.OnDialogClosed += delegate() {
                if (selectedViewModel != null) {
                    CharacterTypeViewModel viewModel = new CharacterTypeViewModel(userCharacter.CurrentCharacterTypeModel);
                    // Matured if the type has matured. Otherwise Maturing if the current type is
                    // the last maturing type. Otherwise NotMatured.
                    viewModel.MatureStatus = (userCharacter.IsCharacterTypeMatured ? CharacterTypeMatureStatus.Matured : (userCharacter.CurrentCharacterTypeID == userCharacter.LastMaturingCharacterTypeID) ? CharacterTypeMatureStatus.Maturing : CharacterTypeMatureStatus.NotMatured);
                    ShowCharacterTypeChangeConfirmDialog(userCharacter, viewModel, selectedViewModel);
                } else {
                    CloseCharacterTypeChangeDialog();
                }
            };
            dialogController.Open(confirmViewModel, viewModels, maturedViewModel);
        }

        private void CloseCharacterTypeChangeDialog()
        {
            HideDialogPanel();
        }

        /// <summary>
        /// The confirmation is added to the panel that is already showing. A No reopens the change
        /// dialog once this dialog closes, and that call shows the panel again. A Yes performs the
        /// change immediately.
        /// </summary>
        private void ShowCharacterTypeChangeConfirmDialog(IUserCharacter userCharacter, ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel)
        {
            // ダイアログボックス表示制御
            var dialogObject = dialogPanel.gameObject.AddChild(characterTypeChangeConfirmDialogPrefab);
            var dialogController = dialogObject.GetComponent<CharacterTypeChangeConfirmDialogController>();

            bool isNoSelected = false;
            dialogController.NoSelected += delegate() {
                isNoSelected = true;
            };
            dialogController.YesSelected += delegate() {
                YesButtonTappedOnCharacterTypeChangeConfirmDialog(afterViewModel);
            };
            dialogController.OnDialogClosed += delegate() {
                if (isNoSelected) {
                    ShowCharacterTypeChangeDialog(userCharacter);
                }
            };
            dialogController.Open(beforeViewModel, afterViewModel);
        }

        /// <summary>
        /// Uses the enhancement facade's base character, not the dialog's character. The before
        /// view is taken before ChangeCharacterType runs, and the after view is taken by re-reading
        /// the base once the models and scenes have been refreshed.
        /// </summary>
        private void YesButtonTappedOnCharacterTypeChangeConfirmDialog(ICharacterTypeViewModel selectedCharacterType)
        {
            UserCharacterModel tmpBaseCharacter = null;
            CharacterTypeViewModel beforeViewModel = null;
            CharacterTypeViewModel afterViewModel = null;

            tmpBaseCharacter = enhancementFacade.BaseCharacter;
            beforeViewModel = new CharacterTypeViewModel(tmpBaseCharacter.CurrentCharacterTypeModel);
            // Only Matured or Maturing are used here, never the three-way status built for the
            // change dialog.
            beforeViewModel.MatureStatus = (tmpBaseCharacter.IsCharacterTypeMatured ? CharacterTypeMatureStatus.Matured : CharacterTypeMatureStatus.Maturing);

            CharacterTypeChangeResult result = enhancementFacade.ChangeCharacterType(selectedCharacterType.ID);
            Debug.Log("Character type changed: " + result);

            // 属性変換後のデータ更新
            UpdateBaseCharacterModel();

            // キャラクタリストの属性データの更新
            characterSelectScene.UpdateBaseCharacterStatus();
            // 属性変換可能判定
            characterSelectScene.UpdateChangeCharacterTypeButtons();

            characterEnhanceScene.UpdateBaseCharacterStatus();
            
            // 現在の属性値が更新されているのでもう一度取得しなおす
            tmpBaseCharacter = enhancementFacade.BaseCharacter;
            afterViewModel = new CharacterTypeViewModel(tmpBaseCharacter.CurrentCharacterTypeModel);
            afterViewModel.MatureStatus = (tmpBaseCharacter.IsCharacterTypeMatured ? CharacterTypeMatureStatus.Matured : CharacterTypeMatureStatus.Maturing);

            // Saves the changed character type. The returned transaction is not kept, unlike the
            // one after an enhancement.
            HeapManager.UpdateDirtyDao();

            ShowCharacterTypeChangeEffect(tmpBaseCharacter, beforeViewModel, afterViewModel);
        }

        private void CloseCharacterTypeChangeConfirmDialog()
        {
            HideDialogPanel();
        }

        /// <summary>
        /// The detail controller is created and initialized while the panel is still hidden. The
        /// type effect starts only in the fade-in callback, once the panel is fully visible and
        /// touch is unguarded.
        /// </summary>
        private void ShowCharacterTypeChangeEffect(UserCharacterModel userCharacter, ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel)
        {
            var detailObject = dialogPanel.gameObject.AddChild(characterDetailPrefab);
            var detailController = detailObject.GetComponent<CharacterDetailController>();
            detailController.IsUnloadTexture = true;
            detailController.InitializeCharacterTypeEffect(userCharacter, beforeViewModel, afterViewModel, 1.0f);
            detailController.SetPanelDepth(dialogPanel.depth + 1);
            detailController.Closing += CloseCharacterTypeChangeEffect;

            ShowDialogPanel(() => {
                detailController.OnOpenCharacterTypeEffect();
            });
        }

        private void CloseCharacterTypeChangeEffect()
        {
            HideDialogPanel();
        }

        #region UserCharacterModel Regeneration

        /// <summary>
        /// Finds list entries whose InstanceID matches the facade's base character. It refreshes
        /// their current type, matured type effects, resistance and trait models, then rechecks the
        /// favorite status.
        /// </summary>
        public void UpdateBaseCharacterModel()
        {
            foreach (UserCharacterModel userCharacter in userCharacters) {
                if (userCharacter.InstanceID == enhancementFacade.BaseCharacter.InstanceID) {
                    userCharacter.UpdateCurrentCharacterType();
                    userCharacter.UpdateMaturedCharacterTypeEffects();
                    userCharacter.UpdateResistanceModel();
                    userCharacter.UpdateTraitModel();

                    // お気に入りの判定更新
                    FavoriteCharacterDetectionModel fcdm = new FavoriteCharacterDetectionModel();
                    // A new detection model is made for each match. SetFavoriteCharacter runs only
                    // when IsFavoriteCharacter returns true.
                    if (fcdm.IsFavoriteCharacter (userCharacter)) {
                        fcdm.SetFavoriteCharacter (userCharacter);
                    }
                }
            }
        }

        #endregion
    }
}
