/*
 * Drives the footer's war-field button. Opening it fans out a column of option buttons for world,
 * reinforcement, event and challenge war-field content. Each option has a lock state and may show
 * a balloon message that jumps straight to a scene. Initialize must run first: it caches the
 * buttons, sets every lock flag to true, and loads the balloon and challenge master lists once.
 * Setup and OpenWarFieldOptions then re-evaluate each option against the current time. Every scene
 * switch here waits for HudManager.Footer.Hide to finish, and opening or closing brackets its
 * animations with a named touch guard that one button's callback releases.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix;
using Landetix.Dao.MasterData;
using Landetix.Events;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.Scenario;
using Landetix.Model.SceneParameter;
using UnityEngine;
using Landetix.Model.ChallengeWarField;

namespace Landetix.GameComponent.Hud
{
    public class FooterWarFieldButton : GameBehaviour
    {
        /// <summary>
        /// 魔女強化クエストのscenario ID
        /// </summary>
        const uint EnhancementScenarioID = 2018;

        [SerializeField] FooterWarFieldOptionButton worldScenarioOptionButton;

        [SerializeField] FooterWarFieldOptionButton reinforcementOptionScenarioButton;

        [SerializeField] FooterWarFieldOptionButton eventScenarioOptionButton;

        [SerializeField] FooterWarFieldOptionButton challengeWarFieldOptionButton;

        [SerializeField] BattlePowerIndicator battlePowerIndicator;

        [SerializeField] FooterBackground warFieldOptionBackground;

        /// <summary>
        /// Fixed order: world, reinforcement, event, challenge. Index 0 is the world button that
        /// Initialize registers for the tutorial. CloseWarFieldOptions hides all four whether or
        /// not they were shown.
        /// </summary>
        FooterWarFieldOptionButton[] optionButtons;
        LockButton lockButton;
        GameObject cachedGO;

        /// <summary>
        /// Supplied by the caller of Initialize. It is invoked with true on open and false on
        /// close.
        /// </summary>
        Action<bool> setFilmActiveAction;
        ScenarioTypeLockChecker scenarioTypeLockChecker;

        /// <summary>
        /// Initialize sets all four flags to true, and each Setup* method asks
        /// scenarioTypeLockChecker only while its flag is still true. Once a flag turns false it is
        /// not checked again until Initialize runs again.
        /// </summary>
        bool isWorldScenarioLocked;        // true以外はロックなしに統一
        bool isReinforcementScenarioLocked;
        bool isEventScenarioLocked;
        bool isChallengeWarFieldLocked;

        /// <summary>
        /// Set only by RefreshEventCondition. Null means no open schedule has a rank match, PvP or
        /// NPC war-field scheme. It picks the event balloon's fallback text and whether the battle
        /// power indicator is visible.
        /// </summary>
        EventSchemeType? eventSchemeTypeToDisplay;
        ScenarioModel enhancementScenarioModel;
        List<FooterWarFieldBalloonMasterEntry> footerWarFieldBalloonMasters;
        /// <summary>
        /// Filled lazily by CheckIfScenarioOpened, and only for IDs whose master entry exists and
        /// has the requested scenario type. It is never cleared, so a model built once is reused
        /// for every later check.
        /// </summary>
        Dictionary<uint, ScenarioModel> scenarioModelByScenarioID;

        /// <summary>
        /// Loaded once in Initialize with entries not yet ended at that moment. The time window is
        /// then re-checked on each use: OpenedAt/ClosedAt decide the balloon, and
        /// OpenedAt/CountedAt decide whether the button is shown.
        /// </summary>
        List<ChallengeWarFieldMasterEntry> challengeWarFieldMasters;

        public bool IsWarFieldOptionsOpen { get; private set; }

        /// <summary>
        /// Must run before Setup, Show, Hide, Lock or the open/close methods, because they all rely
        /// on the fields assigned here.
        /// </summary>
        public void Initialize(Action<bool> setFilmActiveAction)
        {
            this.setFilmActiveAction = setFilmActiveAction;

            optionButtons = new FooterWarFieldOptionButton[] {
                this.worldScenarioOptionButton,
                this.reinforcementOptionScenarioButton,
                this.eventScenarioOptionButton,
                this.challengeWarFieldOptionButton,
            };

            // Every option starts hidden, so the column appears only through OpenWarFieldOptions.
            foreach (var optionButton in optionButtons) {
                optionButton.Initialize();
                optionButton.HideImmediately();
            }

            var battlePowerModel = ModelFacade.Get<UserModel>().BattlePower;
            battlePowerIndicator.Initialize(battlePowerModel);

            IsWarFieldOptionsOpen = false;
            lockButton = GetComponent<LockButton>();
            cachedGO = gameObject;

            // Starting locked forces the first Setup to ask the checker for each option.
            isWorldScenarioLocked = true;
            isReinforcementScenarioLocked = true;
            isEventScenarioLocked = true;
            isChallengeWarFieldLocked = true;

            scenarioTypeLockChecker = new ScenarioTypeLockChecker();

            // チュートリアルメッセージ表示用のボタン氏名登録（メッセージ表示中はこのボタンのみ操作可能になる）
            var worldOption = optionButtons[0].gameObject;
            TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.WorldMapOpenButtonSelection, worldOption);

            var masterDao = HeapManager.Get(typeof(FooterWarFieldBalloonMaster).ToString()) as FooterWarFieldBalloonMaster;

            // UnixTime is divided by 1000 here and elsewhere to compare seconds with master
            // timestamps. Integer division truncates, so 1234567 becomes 1234.
            var currentTimeInSec = DateUtil.UnixTime() / 1000;
            // Filtered only by end time, so entries that start later are kept.
            // GetAvailableFooterWarFieldBalloon re-checks both StartTime and EndTime at each
            // lookup.
            footerWarFieldBalloonMasters =
                masterDao.FindUnendedByTimestamp(currentTimeInSec);

            var challengeWarFieldMasterDao =
                HeapManager.Get(typeof(ChallengeWarFieldMaster).ToString())
                as ChallengeWarFieldMaster;
            challengeWarFieldMasters = challengeWarFieldMasterDao.FindUnendedByTimestamp(currentTimeInSec);

            scenarioModelByScenarioID = new Dictionary<uint, ScenarioModel>();
        }

        /// <summary>
        /// Order matters: the enhancement model must exist before SetupReinforcementOption reads it
        /// through CheckIfEnhancementScenarioOpened. The event option uses whatever
        /// eventSchemeTypeToDisplay currently holds, which is null until RefreshEventCondition
        /// runs.
        /// </summary>
        public void Setup()
        {
            SetupEnhancementScenarioModel();
            SetupWorldOption();
            SetupReinforcementOption();
            SetupEventOptionAndBattlePowerIndicator();
            SetupChallengeWarFieldOption();
        }

        /// <summary>
        /// Returns early once the model is built. If the DAO or the master entry is missing, it
        /// logs, leaves the model null and tries again on the next Setup. A null model makes every
        /// enhancement check report false.
        /// </summary>
        void SetupEnhancementScenarioModel()
        {
            if (enhancementScenarioModel != null) {
                return;
            }

            var scenarioMasterDao = HeapManager.Get(typeof(ScenarioMaster).ToString()) as ScenarioMaster;

            if (scenarioMasterDao == null) {
                Debug.LogWarning("ScenarioMasterDao is not found in Heap!");

                enhancementScenarioModel = null;
                return;
            }

            var enhancementScenario =
                scenarioMasterDao.GetFirstMatchedEntry<ScenarioMasterEntry>(x => x.ID == EnhancementScenarioID);
            if (enhancementScenario == null) {
                Debug.LogWarning("Enhancement scenario (Princess scenario) is not found!");

                enhancementScenarioModel = null;
                return;
            }

            enhancementScenarioModel = new ScenarioModelBuilder().BuildByScenarioID(EnhancementScenarioID);
        }

        void SetupWorldOption()
        {
            if (isWorldScenarioLocked) {
                isWorldScenarioLocked = scenarioTypeLockChecker.CheckIfWorldScenarioLocked();
            }

            string messageLabel = null;
            bool isMessageActive = false;
            Action specialAction = null;

            // Unlike the reinforcement and event options, a locked world option gets no
            // requirement text: messageLabel stays null.
            if (!isWorldScenarioLocked) {
                var footerWarFieldBalloonMaster = GetAvailableFooterWarFieldBalloon(BalloonDisplayType.WorldScenario);
                // A balloon appears only when an entry for this display type is active now and its
                // linked scenario, if any, is inside its time limit.
                bool showsWorldScenarioOpen = footerWarFieldBalloonMaster != null && CheckIfScenarioOpened(footerWarFieldBalloonMaster, ScenarioTypeName.WorldScenario);

                if (showsWorldScenarioOpen) {
                    messageLabel = footerWarFieldBalloonMaster.Message;
                    isMessageActive = true;
                    // Captures the entry so a tap opens the scene that entry configures.
                    specialAction = () => { OnTapSpecialBalloon(footerWarFieldBalloonMaster); };
                }
            }

            worldScenarioOptionButton.Setup(
                isWorldScenarioLocked, messageLabel, isMessageActive, specialAction
            );
        }

        void SetupReinforcementOption()
        {
            if (isReinforcementScenarioLocked) {
                isReinforcementScenarioLocked = scenarioTypeLockChecker.CheckIfReinforcementScenarioLocked();
            }

            string messageLabel = null;
            bool isMessageActive = false;
            Action specialAction = null;

            // When locked, the requirement text is passed with isMessageActive left false.
            if (isReinforcementScenarioLocked) {
                messageLabel = Text.Get("hud.war_field_option.reinforcement_requirement");
            } else {
                var footerWarFieldBalloonMaster = GetAvailableFooterWarFieldBalloon(BalloonDisplayType.ReinforcementScenario);
                bool showsReinforcementScenarioOpen = footerWarFieldBalloonMaster != null && CheckIfScenarioOpened(footerWarFieldBalloonMaster, ScenarioTypeName.ReinforcementScenario);
                bool showsEnhancementScenarioOpen = CheckIfEnhancementScenarioOpened();

                // A master-configured balloon takes priority over the built-in enhancement
                // balloon.
                if (showsReinforcementScenarioOpen) {
                    messageLabel = footerWarFieldBalloonMaster.Message;
                    isMessageActive = true;
                    specialAction = () => { OnTapSpecialBalloon(footerWarFieldBalloonMaster); };
                }
                else if (showsEnhancementScenarioOpen) {
                    messageLabel = Text.Get("hud.war_field_option.enhancement_scenario_open");
                    isMessageActive = true;
                    specialAction = OnTapEnhancementScenarioBalloon;
                }
            }

            reinforcementOptionScenarioButton.Setup(
                isReinforcementScenarioLocked, messageLabel, isMessageActive, specialAction
            );
        }

        /// <summary>
        /// Reads enhancementScenarioModel.ID inside the callback. This handler is wired only after
        /// CheckIfEnhancementScenarioOpened returned true, which requires a non-null model.
        /// </summary>
        void OnTapEnhancementScenarioBalloon()
        {
            HudManager.Footer.Hide(() => {
                var sceneParameter = new ScenarioSelectionSceneParameter(SelectedType.Scenario, enhancementScenarioModel.ID);
                SceneSwitcher.SwitchScene(Scenes.ReinforcementScenario, sceneParameter);
            });
        }

        void SetupEventOptionAndBattlePowerIndicator()
        {
            if (isEventScenarioLocked) {
                isEventScenarioLocked = scenarioTypeLockChecker.CheckIfEventScenarioLocked();
            }

            string messageLabel = null;
            bool isMessageActive = false;
            Action specialAction = null;

            if (isEventScenarioLocked) {
                messageLabel = Text.Get("hud.war_field_option.event_requirement");
                // When event content is locked, the indicator is hidden whatever the event
                // schedule says.
                battlePowerIndicator.gameObject.SetActive(false);
            } else {
                var footerWarFieldBalloonMaster = GetAvailableFooterWarFieldBalloon(BalloonDisplayType.EventScenario);
                bool showsEventScenarioOpen = footerWarFieldBalloonMaster != null && CheckIfScenarioOpened(footerWarFieldBalloonMaster, ScenarioTypeName.EventScenario);

                // Priority: an active master balloon first, then a message for the open event
                // scheme, otherwise no balloon.
                if (showsEventScenarioOpen) {
                    messageLabel = footerWarFieldBalloonMaster.Message;
                    isMessageActive = true;
                    specialAction = () => { OnTapSpecialBalloon(footerWarFieldBalloonMaster); };
                }
                else if (eventSchemeTypeToDisplay != null) {
                    // RefreshEventCondition assigns only these three values to
                    // eventSchemeTypeToDisplay.
                    switch (eventSchemeTypeToDisplay) {
                        case EventSchemeType.NPCWarField:
                            messageLabel = Text.Get("hud.war_field_option.npc_open");
                            isMessageActive = true;
                            specialAction = () => OnTapGoToEventBalloon(EventSchemeType.NPCWarField);
                            break;
                        case EventSchemeType.Pvp:
                            messageLabel = Text.Get("hud.war_field_option.pvp_open");
                            isMessageActive = true;
                            specialAction = () => OnTapGoToEventBalloon(EventSchemeType.Pvp);
                            break;
                        case EventSchemeType.RankMatch:
                            messageLabel = Text.Get("hud.war_field_option.rank_match_open");
                            isMessageActive = true;
                            specialAction = () => OnTapGoToEventBalloon(EventSchemeType.RankMatch);
                            break;
                        default:
                            throw new Exception(string.Format("Unhandled EventSchemeType:{0}!", eventSchemeTypeToDisplay));
                    }
                }

                // 開催中イベントがない場合は、BattlePowerIndicatorを非表示にする
                // ただし、GoToボタンなどはイベントバナーなどの導線として残しておく
                battlePowerIndicator.gameObject.SetActive(eventSchemeTypeToDisplay != null);
            }

            eventScenarioOptionButton.Setup(
                isEventScenarioLocked, messageLabel, isMessageActive, specialAction
            );
        }

        /// <summary>
        /// Maps the event scheme chosen at setup time to its scene and switches once the footer has
        /// hidden.
        /// </summary>
        void OnTapGoToEventBalloon(EventSchemeType eventSchemeType)
        {
            HudManager.Footer.Hide(() => {
                switch (eventSchemeType) {
                    case EventSchemeType.NPCWarField:
                        SceneSwitcher.SwitchScene(Scenes.NpcWarField);
                        break;
                    case EventSchemeType.Pvp:
                        SceneSwitcher.SwitchScene(Scenes.Pvp);
                        break;
                    case EventSchemeType.RankMatch:
                        SceneSwitcher.SwitchScene(Scenes.RankMatch);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Unhandled EventSchemeType:{0}!", eventSchemeType));
                }
            });
        }

        void SetupChallengeWarFieldOption()
        {
            if (isChallengeWarFieldLocked) {
                isChallengeWarFieldLocked = scenarioTypeLockChecker.CheckIfChallengeWarFieldLocked();
            }

            string messageLabel = null;
            bool isMessageActive = false;
            Action specialAction = null;

            long currentTimeInSec = DateUtil.UnixTime() / 1000;
            // Built on every call so the challenge power and reference time are current at each
            // open.
            UserChallengeWarFieldModel userChallengeWarFieldModel = new UserChallengeWarFieldBuilder().Build();

            if (isChallengeWarFieldLocked) {
                messageLabel = Text.Get("hud.war_field_option.challenge_war_field_requirement");
            }
            else if (userChallengeWarFieldModel.ChallengePower.Value > 0 &&
                   challengeWarFieldMasters.FindAll(entry => entry.OpenedAt <= currentTimeInSec && !(entry.ClosedAt < currentTimeInSec)).Count > 0) {
                long challengeWarFieldDataTime = userChallengeWarFieldModel.ChallengePowerReferencePointTime;
                // Compares the local-time start of day for now and for
                // ChallengePowerReferencePointTime. If they fall on the same day the "open" text
                // is used; if the reference time is from an earlier day the "not challenged yet"
                // text is shown.
                if (DateUtil.StartDateTimeOfUnixTimeWithLocalTime(currentTimeInSec) == DateUtil.StartDateTimeOfUnixTimeWithLocalTime(challengeWarFieldDataTime)) {
                    messageLabel = Text.Get("hud.war_field_option.challenge_war_field_open");
                }
                else {
                    messageLabel = Text.Get("hud.war_field_option.challenge_war_field_not_challenge_yet");
                }
                isMessageActive = true;
                specialAction = OnTapChallengeWarFieldBalloon;
            }

            challengeWarFieldOptionButton.Setup(
                isChallengeWarFieldLocked, messageLabel, isMessageActive, specialAction
            );
        }

        void OnTapChallengeWarFieldBalloon()
        {
            HudManager.Footer.Hide(() => {
                SceneSwitcher.SwitchScene(Scenes.ChallengeWarField);
            });
        }

        /// <summary>
        /// Reads ScenarioID and SwitchSceneType before hiding, so the callback uses the values the
        /// entry had at tap time.
        /// </summary>
        void OnTapSpecialBalloon(FooterWarFieldBalloonMasterEntry footerWarFieldBalloonMaster)
        {
            var scenarioID = footerWarFieldBalloonMaster.ScenarioID;
            var switchSceneType = footerWarFieldBalloonMaster.SwitchSceneType;

            HudManager.Footer.Hide(() => {
                switch (switchSceneType) {
                    case SwitchSceneType.WorldScenario:
                        SceneSwitcher.SwitchScene(Scenes.WorldScenario);
                        break;
                    case SwitchSceneType.EventScenario:
                        ScenarioSelectionSceneParameter eventScenarioSceneParameter = null;
                        // Without a ScenarioID the scene gets a null parameter rather than a
                        // selected scenario. The reinforcement branch below does the same.
                        if (scenarioID.HasValue) {
                            eventScenarioSceneParameter = new ScenarioSelectionSceneParameter(SelectedType.Scenario, scenarioID);
                        }
                        SceneSwitcher.SwitchScene(Scenes.EventScenario, eventScenarioSceneParameter);
                        break;
                    case SwitchSceneType.ReinforcementScenario:
                        ScenarioSelectionSceneParameter reinforcementScenarioSceneParameter = null;
                        if (scenarioID.HasValue) {
                            reinforcementScenarioSceneParameter = new ScenarioSelectionSceneParameter(SelectedType.Scenario, scenarioID);
                        }
                        SceneSwitcher.SwitchScene(Scenes.ReinforcementScenario, reinforcementScenarioSceneParameter);
                        break;
                    case SwitchSceneType.NPCWarField:
                        SceneSwitcher.SwitchScene(Scenes.NpcWarField);
                        break;
                    case SwitchSceneType.Pvp:
                        SceneSwitcher.SwitchScene(Scenes.Pvp);
                        break;
                    case SwitchSceneType.RankMatch:
                        SceneSwitcher.SwitchScene(Scenes.RankMatch);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Unhandled SwitchSceneType:{0}!", switchSceneType));
                }
            });
        }

        /// <summary>
        /// Toggles the whole button through cachedGO, which Initialize assigns.
        /// </summary>
        public void Show()
        {
            cachedGO.SetActive(true);
        }

        public void Hide()
        {
            cachedGO.SetActive(false);
        }

        /// <summary>
        /// Closes the footer's other options first so two option menus are never open together. The
        /// city banner moves opposite to the war-field column.
        /// </summary>
        public void OnTapWarFieldButton()
        {
            if (HudManager.Footer.IsOptionsOpen) {
                HudManager.Footer.CloseOptions();
            }

            if (IsWarFieldOptionsOpen) {
                HudManager.Footer.SlideInCityBanner();
                CloseWarFieldOptions();
            } else {
                HudManager.Footer.SlideOutCityBanner();
                OpenWarFieldOptions();
            }
        }

        public void OnTapWorldScenarioButton()
        {
            // Closing first pops the footer from the back stack and starts the hide animations
            // before the scene switch is queued.
            CloseWarFieldOptions();

            HudManager.Footer.Hide(() => {
                SceneSwitcher.SwitchScene(Scenes.WorldScenario);
            });

            // Tutorial progress fires at once, not after the scene switch completes.
            TutorialDirector.Instance.TryProgress(TutorialProcess.TutorialFlowTrigger.WorldMapOpenButtonTaped);
        }

        public void OnTapReinforcementScenarioButton()
        {
            CloseWarFieldOptions();

            HudManager.Footer.Hide(() => {
                SceneSwitcher.SwitchScene(Scenes.ReinforcementScenario);
            });
        }

        public void OnTapEventScenarioButton()
        {
            CloseWarFieldOptions();

            HudManager.Footer.Hide(() => {
                SceneSwitcher.SwitchScene(Scenes.EventScenario);
            });
        }

        public void OnTapChallengeWarFieldButton()
        {
            CloseWarFieldOptions();

            HudManager.Footer.Hide(() => {
                SceneSwitcher.SwitchScene(Scenes.ChallengeWarField);
            });
        }

        /// <summary>
        /// Only acts while the button is active in the hierarchy; calls made while hidden are
        /// dropped, not deferred. Unlock behaves the same way.
        /// </summary>
        public void Lock()
        {
            if (cachedGO.activeInHierarchy) {
                lockButton.Lock();
            }
        }

        public void Unlock()
        {
            if (cachedGO.activeInHierarchy) {
                lockButton.Unlock();
            }
        }

        /// <summary>
        /// The guard key must match the Unguard string exactly, or touches stay blocked. This
        /// method does not build the enhancement model; it relies on an earlier Setup having done
        /// so.
        /// </summary>
        public void OpenWarFieldOptions()
        {
            TouchGuardManager.Guard("FooterWarFieldButton.OpenWarFieldOptions");

            HudManager.Footer.SlideOutAdventCalendarButton();
            IsWarFieldOptionsOpen = true;
            DeALAudio.Instance.Play("CommonUISE", "OpenWindow");
            setFilmActiveAction(true);

            // The event option is refreshed separately below, through RefreshEventCondition with
            // freshly fetched schedules.
            SetupChallengeWarFieldOption();
            SetupReinforcementOption();
            SetupWorldOption();

            var openEventSchedules = EventDirector.InitializeAndRetrieveOpenEventSchedules();
            RefreshEventCondition(openEventSchedules);

            var openOptionButtons = GetOpenOptionButtons();
            for (int i = 0; i < openOptionButtons.Length; i++) {
                Action callback = null;
                // Only the first button carries the unguard callback. With four buttons it has the
                // longest delay, 0.045 s, so touches resume when the last entrance starts.
                if (i == 0) {
                    callback = () => {
                        TouchGuardManager.Unguard("FooterWarFieldButton.OpenWarFieldOptions");
                    };
                }

                FooterWarFieldOptionButton optionButton = openOptionButtons[i];
                // The delay shrinks toward the end of the list. With four buttons, indices 0 to 3
                // get 0.045, 0.03, 0.015 and 0, so the bottom button appears first and the world
                // button last.
                float delay = 0.015f * (openOptionButtons.Length - 1 - i);
                optionButton.Show(delay, callback);
            }

            // Uses either the war-field background or the shared HUD filter, and
            // CloseWarFieldOptions undoes the same choice.
            if (HudManager.Footer.ShouldShowOptionBackground) {
                warFieldOptionBackground.Open();
            } else {
                HudManager.Filter.Show(null);
            }

            // BackableElemStackにElementが存在しない、またはStack Topにフッター以外が指定されていたら、スタックにPush
            var count = HistoryManager.BackableElemStack.Count;
            // Count is checked first so Peek runs only on a non-empty stack. The footer is pushed
            // only if it is not already on top, so repeated opens do not stack duplicates.
            if (count == 0 || count > 0 && HistoryManager.PeekBackableElem() as Footer != HudManager.Footer) {
                HistoryManager.PushBackableElem(HudManager.Footer);
            }

            TutorialDirector.Instance.TryProgress(TutorialProcess.TutorialFlowTrigger.WarFieldOptionOpenCompleted);
        }

        /// <summary>
        /// Hides all four buttons regardless of which ones were shown. Delays grow with the index,
        /// so the world button leaves first, and its zero-delay hide carries the unguard callback.
        /// </summary>
        public void CloseWarFieldOptions()
        {
            TouchGuardManager.Guard("FooterWarFieldButton.CloseWarFieldOptions");

            HudManager.Footer.SlideInAdventCalendarButton();
            IsWarFieldOptionsOpen = false;
            DeALAudio.Instance.Play("CommonUISE", "CloseWindow");
            setFilmActiveAction(false);

            for (int i = 0; i < optionButtons.Length; i++) {
                Action callback = null;
                if (i == 0) {
                    callback = () => {
                        TouchGuardManager.Unguard("FooterWarFieldButton.CloseWarFieldOptions");
                    };
                }

                FooterWarFieldOptionButton optionButton = optionButtons[i];
                float delay = 0.015f * i;
                optionButton.Hide(delay, callback);
            }

            if (HudManager.Footer.ShouldShowOptionBackground) {
                warFieldOptionBackground.Close();
            } else {
                HudManager.Filter.Hide(null);
            }

            // BackableElemStack Topにフッターの参照がいたら、スタックからPop
            var count = HistoryManager.BackableElemStack.Count;
            // Pops only when the footer is on top; if another element was pushed over it, the
            // stack is left unchanged.
            if (count > 0 && HistoryManager.PeekBackableElem() as Footer == HudManager.Footer) {
                HistoryManager.PopBackableElem();
            }
        }

        /// <summary>
        /// The first non-null schedule that has any of the three schemes decides the result. Within
        /// that schedule RankMatch beats Pvp, which beats NPCWarField. For example, a schedule with
        /// Pvp listed before one with RankMatch yields Pvp. A null list yields null. The event
        /// option is then rebuilt from the result.
        /// </summary>
        public void RefreshEventCondition(List<EventSchedule> eventSchedules)
        {
            eventSchemeTypeToDisplay = null;

            if (eventSchedules != null) {
                foreach (var eventSchedule in eventSchedules) {
                    if (eventSchedule != null) {
                        if (eventSchedule.SchemesContains(EventSchemeType.RankMatch)) {
                            eventSchemeTypeToDisplay = EventSchemeType.RankMatch;
                            break;
                        } else if (eventSchedule.SchemesContains(EventSchemeType.Pvp)) {
                            eventSchemeTypeToDisplay = EventSchemeType.Pvp;
                            break;
                        } else if (eventSchedule.SchemesContains(EventSchemeType.NPCWarField)) {
                            eventSchemeTypeToDisplay = EventSchemeType.NPCWarField;
                            break;
                        }
                    }
                }
            }
            SetupEventOptionAndBattlePowerIndicator();
        }

        bool CheckIfEnhancementScenarioOpened()
        {
            // With no enhancement master entry, no enhancement balloon is offered.
            if (enhancementScenarioModel == null) {
                return false;
            }

            var currentTimeInSec = DateUtil.UnixTime() / 1000;
            return enhancementScenarioModel.IsInTimeLimitation(currentTimeInSec);
        }

        bool CheckIfScenarioOpened(FooterWarFieldBalloonMasterEntry master, ScenarioTypeName scenarioTypeName)
        {
            // A balloon with no linked scenario counts as always open.
            if (!master.ScenarioID.HasValue) {
                return true;
            }

            uint scenarioID = master.ScenarioID.Value;
            var currentTimeInSec = DateUtil.UnixTime() / 1000;

            // Cached models skip the scenario-type check below and only test the time limit.
            if (scenarioModelByScenarioID.ContainsKey(scenarioID)) {
                return scenarioModelByScenarioID[scenarioID].IsInTimeLimitation(currentTimeInSec);
            }

            // 魔女強化クエストは（マスタ上は魔女・通常）
            if (scenarioID == EnhancementScenarioID) {
                return enhancementScenarioModel != null
                    ? enhancementScenarioModel.IsInTimeLimitation(currentTimeInSec)
                    : false;
            }

            // When the DAO or entry is missing, or the type differs, the result is false and
            // nothing is cached, so the next check looks the entry up again.
            var scenarioMasterDao = HeapManager.Get(typeof(ScenarioMaster).ToString()) as ScenarioMaster;
            if (scenarioMasterDao == null) {
                return false;
            }

            var scenarioMaster =
                scenarioMasterDao.GetFirstMatchedEntry<ScenarioMasterEntry>(x => x.ID == scenarioID);
            if (scenarioMaster == null || scenarioMaster.ScenarioType != scenarioTypeName) {
                return false;
            }

            var newScenarioModel = new ScenarioModelBuilder().BuildByScenarioID(scenarioID);
            // ContainsKey was checked above, so Add cannot hit a duplicate key.
            scenarioModelByScenarioID.Add(scenarioID, newScenarioModel);

            return newScenarioModel.IsInTimeLimitation(currentTimeInSec);
        }

        /// <summary>
        /// Returns the first entry in list order whose window includes now at both ends and whose
        /// display type matches, or null if there is none.
        /// </summary>
        FooterWarFieldBalloonMasterEntry GetAvailableFooterWarFieldBalloon(BalloonDisplayType balloonDisplayType)
        {
            var currentTimeInSec = DateUtil.UnixTime() / 1000;
            return footerWarFieldBalloonMasters.Find(entry =>
                entry.StartTime <= currentTimeInSec &&
                entry.EndTime >= currentTimeInSec &&
                entry.BalloonDisplayType == balloonDisplayType
                );
        }

        FooterWarFieldOptionButton[] GetOpenOptionButtons()
        {
            long currentTimeInSec = DateUtil.UnixTime() / 1000;
            // Uses CountedAt rather than ClosedAt, so visibility of the challenge button can
            // differ from the balloon condition in SetupChallengeWarFieldOption.
            var availableMaster = challengeWarFieldMasters.Find(entry => entry.OpenedAt <= currentTimeInSec && !(entry.CountedAt < currentTimeInSec));

            // アイコンが表示されているものを選ぶ
            var openOptionButtons = new List<FooterWarFieldOptionButton>() {
                worldScenarioOptionButton,
                reinforcementOptionScenarioButton,
                eventScenarioOptionButton
            };

            // 挑戦戦場が解放されている時はそちらも表示する
            if (availableMaster != null) {
                openOptionButtons.Add(challengeWarFieldOptionButton);
            }

            const float baseOffsetY = -120;
            const float interval = 120;
            // Stacks the buttons upward from the base offset. With four buttons, index 3 sits at y
            // = -120, index 2 at 0, index 1 at 120 and index 0 at 240; with three, the world
            // button sits at 120.
            for (int i = openOptionButtons.Count - 1; i >= 0; i--) {
                Vector3 localPosition = openOptionButtons[i].transform.localPosition;
                localPosition.y = baseOffsetY + (interval * (openOptionButtons.Count - 1 - i));
                openOptionButtons[i].transform.localPosition = localPosition;
            }

            return openOptionButtons.ToArray();
        }
    }
}
