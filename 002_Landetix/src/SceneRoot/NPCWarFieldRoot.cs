/*
 * Runs startup for the NPC war field scene. Initialize starts a coroutine that checks the event
 * schedules and resolves a war field ID, either from a saved session or from the player's
 * per-scenario record. The coroutine then checks the battle deck and the character capacity,
 * builds the war field, restores or saves it, and hands it to the WarFieldController before
 * running it. The schedules, the chosen schedule, the session model and the DAOs are kept in
 * fields for helpers such as CanPlay, which must run first because it sets eventSchedule. Most
 * failure paths show a dialog, stop the coroutine and lead to the City, deck organize or Title
 * scene. BGM playback, abort cleanup and resource disposal on scene transitions are also handled
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using TeldaRel.DeAL;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.Shop;
using Landetix.HadoopLogs;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.NPCWarField;
using Landetix.Model.SceneParameter;
using UnityEngine;
using Landetix.Model.WarField.Loot;

namespace Landetix.SceneRoot
{
    public class NPCWarFieldRoot : SceneRoot
    {
        /// <summary>
        /// Audio event of the BGM started by PlayBgmBankRoutine. The callback passed to Play sets
        /// it back to null, and the stop-wait loop depends on that.
        /// </summary>
        private AudioEvent bgmAudioEvent;

        /// <summary>
        /// Parameter taken from SceneSwitcher at startup. It is null when the scene was entered
        /// without one.
        /// </summary>
        private NPCWarFieldSceneParameter npcWarFieldSceneParameter;
        /// <summary>
        /// Session model built from stored data. It is rebuilt after a stale session entry is
        /// removed, so later checks read the store as it is after the removal.
        /// </summary>
        private UserNPCWarFieldSessionModel sessionData;
        /// <summary>
        /// Opening and closed schedules together. CanPlay sorts this list in place.
        /// </summary>
        private List<EventSchedule> schedules = new List<EventSchedule>();
        private EventNPCWarFieldMaster eventMasterDao;
        private NPCWarFieldMasterEntry npcWarFieldMaster;
        private UserNPCWarFieldData userDataDao;
        /// <summary>
        /// Schedule chosen by CanPlay. It stays null until CanPlay runs, and both
        /// CanPlayWithSession and the no-session branch read it.
        /// </summary>
        private EventSchedule eventSchedule;

        public NPCWarFieldRoot()
        {

        }

        /// <summary>
        /// Base initialization runs first. The rest of startup runs as a coroutine so it can wait
        /// across frames for the controller's own initialization.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            StartCoroutine(InitializeAsync());
        }

        private IEnumerator InitializeAsync()
        {
            // Hudの初期化（コンストラクタ内で実行すると，外部オブジェクトにアクセスしてしまうのであえてソースのここにいれてる）
            InitializeHudManager();

            IWarField warField = null;
            UserModel userModel = ModelFacade.Get<UserModel>();

            // Filled from the save data or from the user record. It is checked before the war
            // field is built.
            uint? warFieldID = null;
            npcWarFieldSceneParameter = GetSceneParameter();

            GameObject stageGameObject = transform.FindChild("Stage").gameObject;

            var sessionModelBuilder = new UserNPCWarFieldSessionModelBuilder();
            sessionData = sessionModelBuilder.Build();

            var eventScheduleBuilder = new EventScheduleBuilder();
            // Closed schedules are included, so a schedule that has already ended can still be
            // chosen. CanPlayWithSession then decides whether an existing session may continue
            // under it.
            eventScheduleBuilder.BuildOpeningEventSchedules().ForEach(schedule => schedules.Add(schedule));
            eventScheduleBuilder.BuildClosedEventSchedules().ForEach(schedule => schedules.Add(schedule));
            eventMasterDao = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
            userDataDao = (UserNPCWarFieldData)HeapManager.Get(typeof(UserNPCWarFieldData).ToString());

            // イベント終了後にセッションが生き残っていた場合は、セッションと報酬情報を削除する
            if (sessionData.ShouldRemoveSession())
            {
                // The entry is removed by the session ID as a string key. The model is then
                // rebuilt from the store.
                var userSession = (UserNPCWarFieldSessionData)HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString());
                userSession.RemoveEntry(sessionData.SessionData.ID.ToString());
                sessionData = sessionModelBuilder.Build();
            }

            // 再開の場合はセーブを取得
            UserNPCWarFieldSessionDataEntry session = null;
            // True only when a new user record is created below. It is handed to the controller as
            // IsFirstTime.
            bool isFirstTime = false;

            UserNPCWarFieldDataEntry userDataForLog = null;
            // Set for a first-time record, or for a resumed session that is still BeforeGo. The
            // page view log is sent at most once further down.
            bool shouldOutputLog = false;

            // CanPlay also picks eventSchedule, which CanPlayWithSession and the no-session branch
            // use, so this check must come before both.
            if (!CanPlay())
            {
                ShowErrorDialog();
                yield break;
            }

            if (sessionData.HasSession)
            {
                // Refuses to continue only when the chosen schedule has closed and the battle has
                // not started yet. A battle already under way may still resume after the event
                // ends.
                if (!CanPlayWithSession())
                {
                    ShowErrorDialog();
                    yield break;
                }

                session = sessionData.SessionData;

                Dictionary<string, object> saveData = session.SaveData;
                // Without save data the session is dropped, so no restore is attempted later. In
                // that case warFieldID is not taken from the save.
                if (saveData == null)
                {
                    session = null;
                }
                else
                {
                    // The dictionary holds object values, so the "ID" entry goes through ToString
                    // before uint.Parse. For example, a stored 12 becomes 12u. Parse throws on
                    // text that is not a number.
                    warFieldID = uint.Parse(saveData["ID"].ToString());
                }
                
                NPCWarFieldMaster npcMasterDao = (NPCWarFieldMaster)HeapManager.Get(typeof(NPCWarFieldMaster).ToString());
                // The master entry comes from the session's WarFieldID, not from the save's "ID"
                // value.
                npcWarFieldMaster = npcMasterDao.FindByWarFieldID(sessionData.SessionData.WarFieldID);

                userDataForLog = userDataDao.FindByScenarioID(npcWarFieldMaster.ScenarioID);

                // The page view counter is bumped on the loaded record only when resuming before
                // the battle begins. UpdateDirtyDao is called straight after the change.
                if (sessionData.SessionData.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.BeforeGo
                    && userDataForLog != null)
                {
                    shouldOutputLog = true;
                    userDataForLog.PageView++;
                    HeapManager.UpdateDirtyDao();
                }
            }
            else
            {

                // 開催中のEventマスターを検索する
                var eventMaster = eventMasterDao.GetFirstMatchedEntry<EventNPCWarFieldMasterEntry>(entry => entry.EventID == eventSchedule.EventID);

                // Event内に開催中のイベントが無い、もしくは開催中のイベント内に有効なNPCWarFieldがない(開発か運用の設定ミス)
                NPCWarFieldMaster masterDao = (NPCWarFieldMaster)HeapManager.Get(typeof(NPCWarFieldMaster).ToString());
                // Takes the scenario's first war field. A missing entry is caught by the null
                // check after both branches.
                npcWarFieldMaster = masterDao.GetFirstWarField(eventMaster.ScenarioID);
                // セーブデータ検索
                UserNPCWarFieldDataEntry userData = FindUserData();
                // 初めての場合はユーザーデータを作成
                if (userData == null)
                {
                    // CreateUserData reads npcWarFieldMaster, so it depends on the lookup just
                    // above.
                    userData = CreateUserData();
                    isFirstTime = true;
                    shouldOutputLog = true;
                }

                // The ID comes from the user's record. A returning player therefore loads the
                // recorded war field, not the scenario's first one.
                warFieldID = userData.WarFieldID;
                userDataForLog = userData;
            }

            // Covers a failed master lookup from either branch.
            if (npcWarFieldMaster == null)
            {
                Debug.LogWarning("NPCWarFieldMaster not found: " + sessionData.SessionData.WarFieldID);
                ShowErrorDialog();
                yield break;
            }

            // Sent once, from whichever record the branch above selected.
            if (shouldOutputLog && userDataForLog != null)
            {
                NPCEventPageviewLog log = new NPCEventPageviewLog(userDataForLog);
                log.Send();
            }

            if (!warFieldID.HasValue)
            {
                throw new Exception("warfieldID is null");
            }

            // A resumed session keeps the deck it started with. Otherwise the user's current deck
            // is used.
            byte deckID = sessionData.HasSession ? sessionData.BattleDeckID : userModel.CurrentDeckID;
            UserDeckCharacterData userDeckCharacterData = (UserDeckCharacterData)HeapManager.Get(typeof(UserDeckCharacterData).ToString());
            // Counts only members of the NPC battle unit in that deck. Slots with a zero character
            // ID are skipped.
            List<UserDeckCharacterDataEntry> userDeckCharacters = userDeckCharacterData.GetAllMatchedEntry<UserDeckCharacterDataEntry>(
                    each => each.DeckID == deckID && each.UnitID == NPCBattlePlayerController.NPCBattleUnitID && each.UserCharacterID != 0);

            // Runs when deck selection finishes. It reloads the session from the store and, if one
            // exists, writes the current deck into the session entry held by sessionData. It then
            // re-enters this scene with a new parameter.
            Action callback = () =>
            {

                UserModel userModel2 = ModelFacade.Get<UserModel>();
                UserNPCWarFieldSessionModel sessionModel = new UserNPCWarFieldSessionModelBuilder().Build();

                // デッキ変更したらセッションも更新
                if (sessionModel.HasSession)
                {
                    sessionData.SessionData.BattleDeckID = userModel2.CurrentDeckID;
                    HeapManager.UpdateDirtyDao();
                }

                SceneSwitcher.SwitchScene(Scenes.NpcWarField, new NPCWarFieldSceneParameter(true));
            };

            // Opens deck organize in Select mode, with the callback above as the way back here.
            var sceneParameter = new DeckOrganizeSceneParameter(
                DeckOrganizeSceneParameter.InnerSceneType.Select, null, null, null, null, null, false, callback, null);

            // デッキにキャラクターがいない場合
            if (userDeckCharacters.Count == 0)
            {
                // HUDオフ
                GameObject _hud = transform.FindChild("UI Root").FindChild("NPCHudRoot").gameObject;
                // With no usable characters the HUD is hidden and the touch guard is released. The
                // alert's OK button then sends the player to deck organizing, and the callback
                // returns them here.
                _hud.SetActive(false);
                TouchGuardManager.UnguardAllIfNecessary("Footer.Hide");

                AlertDialog.OpenOk(transform.root.FindChild("UI Root").transform, Text.Get("npc_war_field.no_character_deck_unit.title"), Text.Get("npc_war_field.no_character_deck_unit.message"),
                    () =>
                    {
                        // デッキ編成シーンに戻る
                        SceneSwitcher.SwitchScene(Scenes.DeckOrganize, sceneParameter);
                    });
                yield break;
            }

            //キャラ数の上限を超えているか
            if (InventoryModel.IsCharacterCountAboveCapacity() && !sessionData.HasSession)
            {
                // The capacity check is skipped when a session exists, so an unfinished battle can
                // still resume while over capacity.
                OpenCapacityOverFixingWindow();
                yield break;
            }

            // Starts empty and is passed to the factory, which may fill it.
            List<ILootModel> reservedLoots = new List<ILootModel>();

            WarFieldFactory warFieldFactory = new WarFieldFactory();
            warField = warFieldFactory.CreateWarField(gameObject, stageGameObject, warFieldID.Value, userModel, reservedLoots);

            if (session != null)
            {
                Debug.Log("LoadSaveData");
                bool restored = false;
                try
                {
                    // A failed restore is logged rather than thrown, so the player gets the abort
                    // dialog instead of a stalled scene.
                    warField.LoadSaveData(session);
                    restored = true;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }

                // ダイアログを表示して、バトル強制終了と報酬の受け取り
                if(restored == false)
                {
                    AlertDialog dialog = null;
                    try
                    {
                        dialog = ShowAbortDialog();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }

                    // If the dialog itself could not open, Abort runs directly. In either case the
                    // coroutine ends without running the war field.
                    if (dialog == null)
                    {
                        Abort();
                    }
                    yield break;
                }
            }

            object battleResultObject = HeapManager.Get("NPCWarField.BattleResult");
            // A fresh save is written only when no result is stored under the
            // "NPCWarField.BattleResult" heap key and no session was restored.
            if (battleResultObject == null && session == null)
            {
                warField.Save();
            }

            var warFieldController = GetComponent<WarFieldController>();
            Landetix.GameComponent.NPCWarField.Model.NPCWarField npcWarField = gameObject.AddComponent<Landetix.GameComponent.NPCWarField.Model.NPCWarField>();
            NPCWarFieldMaster npcWarFieldMasterDao = (NPCWarFieldMaster)HeapManager.Get(typeof(NPCWarFieldMaster).ToString());
            // Looked up by warFieldID, which may differ from npcWarFieldMaster. That field came
            // from the session's WarFieldID or from the scenario's first war field.
            NPCWarFieldMasterEntry npcWarFieldMasterEntry = npcWarFieldMasterDao.FindByWarFieldID(warFieldID.Value);
            npcWarField.Initalize(npcWarFieldMasterEntry);
            warFieldController.NPCWarField = npcWarField;
            warFieldController.IsFirstTime = isFirstTime;
            warFieldController.FromDeckOrganize = false;

            if (npcWarFieldSceneParameter != null)
            {
                if (npcWarFieldSceneParameter.FromDeckOrganize.Value)
                {
                    warFieldController.FromDeckOrganize = true;
                }

            }

            IResourceCache resourceCache = Singleton<CachedResourceManager>.Instance.ResourceCache;
            // Run is called only after the controller has finished initializing with this war
            // field and the cache.
            yield return StartCoroutine(warFieldController.Initialize(warField, resourceCache));

            warField.Run();

            TouchGuardManager.UnguardAllIfNecessary("Footer.Hide");
        }

        /// <summary>
        /// Plays the map BGM, hides the HUD, and runs the pre-fix step. The step's callback checks
        /// capacity again because it may have changed meanwhile. If still over, the fix window
        /// opens: a fixed result reloads this scene and an unfixed one goes to the City. If no
        /// longer over, the scene reloads at once.
        /// </summary>
        private void OpenCapacityOverFixingWindow()
        {
            this.PlayBgm("NPCWarFieldBGM", "MapBGM", () =>{});

            GameObject _hud = transform.FindChild("UI Root").FindChild("NPCHudRoot").gameObject;
            _hud.SetActive(false);
            TouchGuardManager.UnguardAllIfNecessary("Footer.Hide");

            GameObject _uiRoot = gameObject.GetComponentInChildren<UIRoot>().gameObject;

            ProcessBeforeCapacityOverFixing.Execute(gameObject, _uiRoot, BackgroundColorFilter.BgFilterType.WARFIELD,
                    () =>
                    {
                        if (InventoryModel.IsCharacterCountAboveCapacity())
                        {
                            var shopPrefab = Resources.Load("Prefabs/Shop/CapacityOverFixingWindow") as GameObject;
                            var overFixingWindow = GameDialogFactory.OpenDialog<CapacityOverFixingWindow>(_uiRoot, shopPrefab);
                            overFixingWindow.BgColorFilterActive = true;
                            overFixingWindow.BgColorFilterType = ShopDialog.BgFilterType.WARFIELD;
                            overFixingWindow.OnDialogCloseAction += () =>
                            {
                                if(overFixingWindow.IsFixed)
                                {
                                    SceneSwitcher.SwitchScene(Scenes.NpcWarField, null);
                                }
                                else
                                {   // 修正されなかったので街へ
                                    SceneSwitcher.SwitchScene(Scenes.City, null);
                                }
                            };
                        }
                        else
                        {
                            SceneSwitcher.SwitchScene(Scenes.NpcWarField, null);
                        }
                    }
                );
        }

        /// <summary>
        /// HUDの初期化
        /// </summary>
        private void InitializeHudManager()
        {
            // 既存のHUDを破棄
            HudManager hudManager = FindObjectOfType<HudManager>();
            if (hudManager != null)
            {
                // DestroyImmediate removes the old HUD in this frame, not at frame end as Destroy
                // would. The footer reset below therefore runs with the old object already gone.
                DestroyImmediate(hudManager.gameObject);
            }

            // 初期化
            HudManager.Footer.ResetAllInformationBarContents();
        }

        /// <summary>
        /// ユーザーデータを検索
        /// </summary>
        /// <returns>ユーザーデータを検索</returns>
        private UserNPCWarFieldDataEntry FindUserData()
        {
            // Chains schedules to event IDs, then master entries, then scenario IDs, and returns
            // the first matching user record. For example, schedules for events 3 and 5 whose
            // entries name scenarios 10 and 11 would match a record for scenario 11.
            List<uint> validEventIds = new List<uint>();
            schedules.ForEach(schedule => validEventIds.Add((uint)schedule.EventID));

            EventNPCWarFieldMaster eventNPCWarFieldMaster = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
            List<EventNPCWarFieldMasterEntry> eventNPCWarFieldMasterEntries = eventNPCWarFieldMaster.GetAllMatchedEntry<EventNPCWarFieldMasterEntry>(
                entry => validEventIds.Contains(entry.EventID));

            List<uint> validScenarioIds = new List<uint>();
            eventNPCWarFieldMasterEntries.ForEach(entry => validScenarioIds.Add(entry.ScenarioID));

            return userDataDao.GetFirstMatchedEntry<UserNPCWarFieldDataEntry>(userData => validScenarioIds.Contains(userData.ScenarioID));
        }

        /// <summary>
        /// ユーザーデータを作成
        /// </summary>
        /// <returns></returns>
        private UserNPCWarFieldDataEntry CreateUserData()
        {
            // The new record starts at the scenario's war field from npcWarFieldMaster and is
            // inserted into the user DAO.
            UserNPCWarFieldDataEntry userData = new UserNPCWarFieldDataEntry(npcWarFieldMaster.ScenarioID);
            userData.WarFieldID = npcWarFieldMaster.WarFieldID;
            userDataDao.InsertEntry(userData);
            return userData;
        }

        /// <summary>
        /// Returns true whatever the arguments are.
        /// </summary>
        public Boolean ShouldPlayBgm(IWarField warField, object battleResultObject)
        {
            return true;
        }

        /// <summary>
        /// BGM再生
        /// </summary>
        /// <param name="bankName">音声バンク</param>
        /// <param name="eventName">サウンドイベント</param>
        /// <param name="callback">再生開始後のコールバック</param>
        public void PlayBgm(string bankName, string eventName, Action callback)
        {
            // Returns at once. The callback runs after the routine has started playback.
            StartCoroutine(PlayBgmRoutine(bankName, eventName, callback));
        }

        /// <summary>
        /// BGM再生(ローディング待機可能)
        /// </summary>
        /// <param name="bankName">音声バンク</param>
        /// <param name="eventName">サウンドイベント</param>
        /// <param name="callback">再生開始後のコールバック</param>
        private IEnumerator PlayBgmRoutine(string bankName, string eventName, Action callback)
        {
            // 最大待機時間は3秒
            float wait = 3.0f;
            // Waits for the bank for up to 3 seconds, about 180 frames at 60 fps. After the
            // timeout, playback is still attempted.
            while (!Singleton<DeALAudio>.Instance.IsBankLoaded(bankName))
            {
                wait -= Time.deltaTime;

                if (wait <= 0)
                {
                    break;
                }

                yield return null;
            }

            yield return StartCoroutine(PlayBgmBankRoutine(bankName, eventName));

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// BGMバンク単位の再生
        /// </summary>
        /// <param name="bankName">音声バンク</param>
        /// <param name="eventName">サウンドイベント</param>
        private IEnumerator PlayBgmBankRoutine(string bankName, string eventName)
        {
            // BGMを再生している時は、前のBGMを停止
            if (bgmAudioEvent != null)
            {
                // 異なるBGMが再生中の場合
                if (bgmAudioEvent.EventName != eventName)
                {
                    // 前BGMを止める
                    bgmAudioEvent.Stop();

                    // 前BGM停止待ち
                    float wait = 1;
                    // The Play callback clearing bgmAudioEvent marks that the old track has
                    // stopped. The loop ends then, or after about 1 second. When the same event is
                    // already playing, this branch is skipped and the track keeps going.
                    while ((bgmAudioEvent != null) && (0 < wait))
                    {
                        wait -= Time.deltaTime;
                        yield return null;
                    }

                    // BGM再生
                    bgmAudioEvent = Singleton<DeALAudio>.Instance.Play(bankName, eventName, notice =>
                    {
                        // Clearing the field lets StopBgm and the next play call see that no track
                        // is held.
                        bgmAudioEvent = null;
                    });
                }
            }
            else
            {
                // BGM再生
                bgmAudioEvent = Singleton<DeALAudio>.Instance.Play(bankName, eventName, notice =>
                {
                    bgmAudioEvent = null;
                });
            }
        }

        public void StopBgm()
        {
            // Only asks the event to stop. The field is cleared by the Play callback, not here.
            if (this.bgmAudioEvent != null)
            {
                this.bgmAudioEvent.Stop();
            }
        }

        /// <summary>
        /// 強制終了ダイアログ表示
        /// </summary>
        public AlertDialog ShowAbortDialog()
        {
            // Pressing OK runs Abort, which clears the stored session and loot before moving to
            // Title.
            AlertDialog dialog = AlertDialog.OpenOk(
                    GetComponentInChildren<UIRoot>().transform,
                    Text.Get("error.default_error_message"),
                    Text.Get("error.return_to_title", "", ""),
                    () =>
                    {
                        Abort();
                    },
                    false, null, null, null, true);
            dialog.GrayMask = true;  // Dialog内のボタンを操作不能にする
            return dialog;
        }

        /// <summary>
        /// ウォーフィールドの強制中断
        /// </summary>
        public void Abort()
        {
            Debug.Log("Abort WarField");
            // Cleanup runs as a coroutine. Stopping the BGM is wrapped so that an exception from
            // it does not reach the caller, such as the dialog callback.
            StartCoroutine(AbortRoutine());

            // BGM停止
            try
            {
                StopBgm();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private bool CanPlay()
        {
            if (schedules == null || schedules.Count == 0)
            {
                Debug.LogWarning("EventSchedule not found: ");
                return false;
            }
            
            // Sorts ascending by OpenedAt using the difference cast to int. For example, OpenedAt
            // 100 and 250 give -150, so 100 comes first.
            schedules.Sort((x, y) =>
            {
                return (int)(x.OpenedAt - y.OpenedAt);
            });

            // 現在からDurationを考慮に入れないで、最も近い開催中のイベントスケジュールを取る
            eventSchedule = schedules.FindLast((schedule)=>
            {
                return true;
            });

            // 開催中のEventマスターを検索
            var eventMaster = eventMasterDao.GetFirstMatchedEntry<EventNPCWarFieldMasterEntry>(entry => entry.EventID == eventSchedule.EventID);

           
            // The chosen schedule must have an event master entry. Otherwise play is refused.
            if (eventMaster == null)
            {
                Debug.LogWarning("EventNPCWarFieldMaster not found: " + eventSchedule.EventID);
                return false;
            }

            return true;
        }

        private bool CanPlayWithSession()
        {
            // Blocks play only when both conditions hold.
            if (eventSchedule.IsAfterClosed() && sessionData.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.BeforeGo)
            {
                return false;
            }

            return true;
        }

        private void ShowErrorDialog()
        {
            // Pressing OK moves the player to the City scene.
            AlertDialog dialog = AlertDialog.OpenOk(
                GetComponentInChildren<Landetix.GameComponent.NPCWarField.Controller.UIRootController>().transform,
                Text.Get("npc_war_field.shutdown.title"),
                Text.Get("npc_war_field.shutdown.message"),
                () =>
                {
                    // 街に戻る
                    SceneSwitcher.SwitchScene(Scenes.City, null);
                },
                false, null, null, null, true);
            dialog.GrayMask = true;  // Dialog内のボタンを操作不能にする
        }


        private IEnumerator AbortRoutine()
        {
            // Heap keys are removed before the DAOs are touched. Every session entry and every
            // loot entry is then deleted by an always-true predicate.
            HeapManager.Remove("NPCWarField.CurrentWarFieldID");
            HeapManager.Remove("NPCWarField.BattleResult");

            var userNPCWarFieldSessionDataDao = (UserNPCWarFieldSessionData)HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString());
            if (userNPCWarFieldSessionDataDao != null)
            {
                userNPCWarFieldSessionDataDao.RemoveMatchedEntries<UserNPCWarFieldSessionDataEntry>(entry =>
                    {
                        return true;
                    });
            }

            var userLootDataDao = (UserLootData)HeapManager.Get(typeof(UserLootData).ToString());
            if (userLootDataDao != null)
            {
                userLootDataDao.RemoveMatchedEntries<UserLootDataEntry>(entry =>
                    {
                        return true;
                    });
            }

            // Called once after both removals.
            HeapManager.UpdateDirtyDao();

            int tryCount = 0;
            // SwitchScene reports failure by returning false. It is retried every 0.2 seconds, and
            // the routine throws after 50 attempts, about 10 seconds.
            while(!SceneSwitcher.SwitchScene(Scenes.Title, null))
            {
                ++ tryCount;
                if (50 <= tryCount)
                {
                    throw new Exception("SceneSwitcher.SwitchScene failed.");
                }
                yield return new WaitForSeconds(0.2f);
            }
        }

        protected override void OnSceneUnloadStarted()
        {
            // Queued disposals run on every unload. The battle map object and the cached resources
            // are left in place only when the target scene is Battle.
            Singleton<CachedResourceManager>.Instance.DisposeAllQueue();
            if (SceneSwitchManager.TargetSceneName != Scenes.Battle.ToString())
            {
                Destroy(Singleton<BattleMapManager>.Instance.gameObject);
                Singleton<CachedResourceManager>.Instance.DisposeAllResource();
            }
            Resources.UnloadUnusedAssets();
        }

        protected override void OnSceneLoadFinished()
        {
            // 念のためマップを消しておく
            if (Singleton<BattleMapManager>.Instance.BattleMap != null)
            {
                // Hides the map only when one is present.
                Singleton<BattleMapManager>.Instance.HideBattleMap();
            }
        }

        protected override void OnSceneTransitionFinished()
        {
            // Disposes every cached resource after the transition, then unloads assets that are no
            // longer referenced.
            Singleton<CachedResourceManager>.Instance.DisposeAllResource();
            Resources.UnloadUnusedAssets();
        }

        private NPCWarFieldSceneParameter GetSceneParameter()
        {
            // GetAndDestroyParam consumes the parameter, so it can be read only once. The result
            // is null when none was passed.
            NPCWarFieldSceneParameter sceneParam = SceneSwitcher.GetAndDestroyParam<NPCWarFieldSceneParameter>();

            if (sceneParam == null)
            {
                return null;
            }

            return sceneParam;
        }
    }
}
