/*
 * Sets up the PvP screen in one coroutine. It configures the HUD and initializes the child UI
 * controllers, then stops early with a dialog if the character inventory is over capacity or no
 * open PvP event schedule exists. Otherwise it blocks touches, builds the event through a
 * PvpEventBuilder, wires the background, unit advance, flag field and deck selection views, adds
 * the state handler components, waits for audio banks to load and finally runs the IPvpBehaviour
 * child, whose completion callback lifts the touch guard. Cached resources are kept across unload
 * and transition only when HeapManager holds PvP battle data.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Login;
using Landetix.GameComponent.Pvp;
using Landetix.GameComponent.Pvp.Controller;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using Landetix.Model.Deck;
using Landetix.Model.Inventory;
using Landetix.Model.Battle;
using Landetix.Model.SceneParameter;
using Landetix.GameComponent.InformationBarContents;
using Landetix.Events;

namespace Landetix.SceneRoot {
    public class PvpRoot : SceneRoot {
        /// <summary>
        /// Key for the TouchGuardManager guard taken during initialization; the same key must be
        /// used to unguard.
        /// </summary>
        private string touchGuardKeyForSceneInitialize = "PvpRoot.touchGuardKeyForSceneInitialize";
        private PvpAudioController audioController;

        protected override void Initialize() {
            base.Initialize();
            // Setup waits on callbacks across frames, so it runs as a coroutine after the base
            // initialization.
            this.StartCoroutine(this.InitializeRoutine());
        }

        private System.Collections.IEnumerator InitializeRoutine() {
            // ヘッダー・フッターを非表示
            HudManager.ResetAnchors();
            // The footer is configured for PvP mode, with an information bar entry, while it is
            // hidden.
            GameComponent.Hud.HudManager.HideHeader();
            HudManager.Footer.SetMode(GameComponent.Hud.HudMode.Pvp);
            HudManager.Footer.ResetAllInformationBarContents(true);
            HudManager.Footer.AddInformationBarContent(80, new GachaAppeal());
            GameComponent.Hud.HudManager.HideFooter();

            // One resource cache is shared by the background controller and several handlers
            // below.
            var resourceCache = CachedResourceManager.Instance.ResourceCache;

            var flagFieldRootController = base.GetComponentInChildren<PvpFlagFieldRootController>();
            flagFieldRootController.Initialize();

            var uiRootController = base.GetComponentInChildren<PvpUIRootController>();
            uiRootController.Initialize();

            var backgroundUIRootController = base.GetComponentInChildren<PvpBackgroundUIRootController>();
            backgroundUIRootController.Initialize(resourceCache);

            // When over capacity, the UI root is removed and a capacity-over dialog is shown on
            // the background root instead; no touch guard has been taken yet.
            if (InventoryModel.IsCharacterCountAboveCapacity()) {
                Destroy(uiRootController.gameObject);
                var characterCapacityOverDialogController = gameObject.AddComponent<PvpCharacterCapacityOverDialogController>();
                characterCapacityOverDialogController.ShowDialog(backgroundUIRootController.gameObject, 5);
                yield break;
            }

            var schedule = FindValidEventSchedule();
            // Null means no opening schedule with a PvP scheme was found, or the found one is
            // closed.
            if (schedule == null) {
                Destroy(uiRootController.gameObject);
                this.ShowErrorAndBackToCityDialog();
                yield break;
            }

            // Points the footer's deck organize entry at deck selection for this event only;
            // OnSceneUnloadStarted resets it.
            HudManager.Footer.SetSceneParameter(GameComponent.Common.Scenes.DeckOrganize, new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, eventIds: new List<int> { schedule.EventID }));

            // Touches stay blocked from here until the IPvpBehaviour Run callback at the end
            // unguards this key.
            TouchGuardManager.Guard(this.touchGuardKeyForSceneInitialize);
            var loadingIndicator = LoadingIndicator.OpenBottomLeftLoadingDialog(backgroundUIRootController.transform);

            var loginTxComm = HandlerInitializer.TxnCommNormal;
            // Reuses only the failure, retry and swallow handlers of the normal transaction
            // communication; the other slots are null.
            var txComm = new TransactionCommunication(null, null, loginTxComm.TransactionFail, loginTxComm.PopRetryDialog, loginTxComm.PopSwallowDialog, null);
            var eventBuilder = this.gameObject.AddComponent<PvpEventBuilder>();
            eventBuilder.Initialize(schedule);
            // The callback clears this flag, and the loop below polls it each frame; if the
            // callback never runs, setup stays here.
            var buildingEvent = true;
            eventBuilder.BuildEvent(this.gameObject, txComm, () => {
                buildingEvent = false;
            });
            while (buildingEvent) {
                yield return null;
            }
            // The builder component is removed once its event is built.
            Destroy(eventBuilder);

            // These child lookups run after the event build has completed.
            var background = this.gameObject.GetComponentInChildren(typeof(IPvpBackground)) as IPvpBackground;
            backgroundUIRootController.Setup(background);

            var userStatus = this.GetComponentInChildren(typeof(IPvpUserStatus)) as IPvpUserStatus;
            var userUnitAdvanceUI = this.GetComponentInChildren(typeof(PvpUserUnitAdvanceUI)) as PvpUserUnitAdvanceUI;
            userUnitAdvanceUI.BackgroundTexture = backgroundUIRootController.BackgroundTexture;
            // The base UV x is taken from the background texture's current uvRect, and the slide
            // count from the user's win count.
            userUnitAdvanceUI.BaseBackgroundUVRectX = backgroundUIRootController.BackgroundTexture.uvRect.x;
            userUnitAdvanceUI.UnitCamera = uiRootController.UIRootCamera;
            userUnitAdvanceUI.SlideCount = userStatus.WinCount;
            userUnitAdvanceUI.Setup();

            var flagFieldUIController = this.gameObject.GetComponentInChildren<PvpFlagFieldUITextureController>();
            flagFieldUIController.SetFlagFieldTexture(this.gameObject.GetComponentInChildren<PvpFlagFieldRootController>().FlagFieldTexture);
            // The flag field's texture is shown by the UI texture controller, whose touch handler
            // then drives the flag field's input.
            this.gameObject.GetComponentInChildren<PvpFlagFieldRootController>().InitializeInputEvent(flagFieldUIController.TouchEventHandler);

            // Normal decks for this event's ID are passed, together with a PvpDeckVerifier
            // initialized with 1, to the deck selection controller, whose routine finishes before
            // setup continues.
            var deckMap = new SpecialFeatureUserDeckModelBuilder().BuildNormalByEventID(schedule.EventID);

            var controller = this.gameObject.GetComponentInChildren<PvpDeckSelectionController>();
            var deckVerifier = this.gameObject.AddComponent<PvpDeckVerifier>();
            deckVerifier.Initialize(1);
            yield return base.StartCoroutine(controller.InitializeRoutine(deckMap, deckVerifier));

            var pvpInformationBarController = this.gameObject.GetComponentInChildren<PvpInformationBarController>();
            pvpInformationBarController.Initialize();


            // All handler components are added to this object first; only some of them receive an
            // Initialize call below.
            var enterLaunchHandler = this.gameObject.AddComponent<PvpEnterLaunchHandler>();
            var leaveLaunchHandler = this.gameObject.AddComponent<PvpLeaveLaunchHandler>();
            var enterOpponentSelectionHandler = this.gameObject.AddComponent<PvpEnterOpponentSelectionHandler>();
            var selectOpponentHandler = this.gameObject.AddComponent<PvpSelectOpponentHandler>();
            var deselectOpponentHandler = this.gameObject.AddComponent<PvpDeselectOpponentHandler>();
            var decideOpponentSelectionHandler = this.gameObject.AddComponent<PvpDecideOpponentSelectionHandler>();
            var leaveOpponentSelectionHandler = this.gameObject.AddComponent<PvpLeaveOpponentSelectionHandler>();
            var enterBattlePreparationHandler = this.gameObject.AddComponent<PvpEnterBattlePreparationHandler>();
            var cancelOpponentHandler = this.gameObject.AddComponent<PvpCancelOpponentHandler>();
            var leaveBattlePreparationHandler = this.gameObject.AddComponent<PvpLeaveBattlePreparationHandler>();
            var decideBattlePowerHandler = this.gameObject.AddComponent<PvpDecideBattlePowerHandler>();
            var enterBattleHandler = this.gameObject.AddComponent<PvpEnterBattleHandler>();
            var enterResultHandler = this.gameObject.AddComponent<PvpEnterResultHandler>();
            var leaveResultHandler = this.gameObject.AddComponent<PvpLeaveResultHandler>();
            var enterDeckSelectionHandler = this.gameObject.AddComponent<PvpEnterDeckSelectionHandler>();
            var leaveDeckSelectionHandler = this.gameObject.AddComponent<PvpLeaveDeckSelectionHandler>();
            var transittingToDeckOrganizeHandler = this.gameObject.AddComponent<PvpTransitToDeckOrganizeHandler>();
            var invalidOpponentsHandler = this.gameObject.AddComponent<PvpInvalidOpponentsHandler>();
            var opponentsExpiredHandler = this.gameObject.AddComponent<PvpOpponentsExpiredHandler>();
            var closedHandler = this.gameObject.AddComponent<PvpClosedHandler>();
            var enterBattleLogHandler = this.gameObject.AddComponent<PvpEnterBattleLogHandler>();
            var leaveBattleLogHandler = this.gameObject.AddComponent<PvpLeaveBattleLogHandler>();
            var noCharacterDeckUnitErrorHandler = this.gameObject.AddComponent<PvpNoCharacterDeckUnitErrorHandler>();
            var opponentsUpdatedHandler = this.gameObject.AddComponent<PvpOpponentsUpdatedHandler>();
            var characterDetailHandler = this.gameObject.AddComponent<PvpCharacterDetailHandler>();
            var newBattleLogHandler = this.gameObject.AddComponent<PvpNewBattleLogHandler>();
            var deckCostOverHandler = this.gameObject.AddComponent<PvpDeckCostOverHandler>();

            // enterOpponentSelection, leaveResult and, further down, enterLaunch receive the
            // shared resource cache.
            enterOpponentSelectionHandler.Initialize(resourceCache);
            selectOpponentHandler.Initialize();
            deselectOpponentHandler.Initialize();
            leaveOpponentSelectionHandler.Initialize();
            enterBattlePreparationHandler.Initialize();
            leaveBattlePreparationHandler.Initialize();
            decideBattlePowerHandler.Initialize();
            enterBattleHandler.Initialize();
            enterResultHandler.Initialize();
            leaveResultHandler.Initialize(resourceCache);

            var webViewSetting = this.GetComponentInChildren(typeof(IPvpWebViewSetting)) as IPvpWebViewSetting;
            // The closed handler gets its URL from the child implementing IPvpWebViewSetting.
            closedHandler.Initialize(webViewSetting.ClosedUrl);

            // The launch handler receives the loading indicator opened before the event build.
            enterLaunchHandler.Initialize(resourceCache, loadingIndicator);
            characterDetailHandler.Initialize();
            newBattleLogHandler.Initialize();

            var waitingAudio = true;
            // The audio controller is looked up on this object itself, and setup waits each frame
            // until all banks report loaded.
            base.GetComponent<PvpAudioController>().WaitLoadingAllBank(() => {
                waitingAudio = false;
            });
            while (waitingAudio) {
                yield return null;
            }

            // Run is the last step; its callback releases the touch guard taken during setup.
            var pvpBehaviourComponent = this.gameObject.GetComponentInChildren(typeof(IPvpBehaviour));
            (pvpBehaviourComponent as IPvpBehaviour).Run(() => {
                TouchGuardManager.Unguard(this.touchGuardKeyForSceneInitialize);
            });
        }

        /// <summary>
        /// Takes the first opening schedule that has any Pvp scheme. If none exists or that one is
        /// closed, it logs a warning and returns null without looking at later schedules.
        /// </summary>
        private EventSchedule FindValidEventSchedule() {
            var pvpOpeningEventSchedules = new EventScheduleBuilder().BuildOpeningEventSchedules();
            EventSchedule eventSchedule = null;
            foreach (var schedule in pvpOpeningEventSchedules) {
                var pvpScheme = schedule.Schemes.Find((scheme) => {
                    // An as-cast null check: true only for schemes of type Events.Schemes.Pvp or a
                    // subtype.
                    return (scheme as Events.Schemes.Pvp != null);
                });

                if (pvpScheme != null) {
                    eventSchedule = schedule;
                    break;
                }
            }

            if (eventSchedule == null) {
                global::Debug.LogWarning("Opening EventSchedule having Pvp Scheme not found.");
                return null;
            }

            if (eventSchedule.IsClosed()) {
                global::Debug.LogWarning("Event is closed: " + eventSchedule.EventID);
                return null;
            }

            return eventSchedule;
        }

        /// <summary>
        /// Shows an OK dialog over a gray mask with localized shutdown texts; pressing OK goes to
        /// City.
        /// </summary>
        private void ShowErrorAndBackToCityDialog() {
            var backgroundUIRootController = base.GetComponentInChildren<PvpBackgroundUIRootController>();
            var alertDialog = AlertDialog.OpenOk(backgroundUIRootController.transform,
                                                 TeldaRel.Localize.Text.Get("pvp.shutdown.title"),
                                                 TeldaRel.Localize.Text.Get("pvp.shutdown.message"),
                                                 () => {
                SceneSwitcher.SwitchScene(GameComponent.Common.Scenes.City);
            });
            alertDialog.GrayMask = true;
        }

        protected override void OnSceneUnloadStarted() {
            // If HeapManager holds a PvP battle init parameter, the cached resources are kept;
            // otherwise the queue and all resources are disposed.
            object battleInit = HeapManager.Get("Pvp.BattleInitParam");
            if (battleInit == null) {
                CachedResourceManager.Instance.DisposeAllQueue();
                CachedResourceManager.Instance.DisposeAllResource();
            }

            // Undoes the deck organize parameter set during initialization.
            GameComponent.Hud.HudManager.Footer.ResetSceneParameter(GameComponent.Common.Scenes.DeckOrganize);

            Resources.UnloadUnusedAssets();
        }

        protected override void OnSceneTransitionFinished() {
            // With no stored PvP battle result, all cached resources are disposed before unused
            // assets are unloaded; the queue is not touched here.
            object battleResult = HeapManager.Get("Pvp.BattleResult");
            if (battleResult == null) {
                CachedResourceManager.Instance.DisposeAllResource();
            }

            Resources.UnloadUnusedAssets();
        }
    }
}
