    /*
     * Runs the war field result scene. It reads the stored war field session, sends a loss or
     * timeout straight to the exit path, and sends a win through the reward-opening layout; every
     * path then finalizes the session and switches scenes. The screenshot passed in through
     * SetFormerSceneScreenShot becomes the win layout's background. GotoWorldMap starts the exit
     * path, which waits for the scene parameter's job, saves dirty data, clears the session, sends
     * logs and finishes purchases before FinalizeWarFieldResult sends a helper reward and
     * GetSceneSwitch picks the next scene. Sound banks are loaded in Initialize and unloaded just
     * before the switch.
     */
    using Landetix.Model.ScenarioEnding;
    using Landetix.GameComponent.WarField.Scene;
namespace Landetix.SceneRoot
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TeldaRel.Localize;
    using TeldaRel.Scene;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.Hud;
    using Landetix.Library;
    using Landetix.Model;
    using Landetix.Model.WarFieldResult;
    using Landetix.GameComponent.ScenarioEnding;
    using UnityEngine;
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent.Tutorial;
    
    using System.Threading;

    using Landetix.GameComponent.WarFieldResult;
    using Landetix.GameComponent.Friend;
    using Landetix.TransactionObject;
    using Landetix.GameComponent.WarField.Model;

    /// <summary>
    /// シーンSceneRootの実装クラス
    /// 
    /// [ 範囲 ]
    /// 1. 戦場のリザルト画面(Result_Startingのシーンから戦場Startingのシーンが始まるまで)
    ///   
    /// </summary>
    public class WarFieldResultRoot : SceneRoot, IFakeSceneHandler
    {
        /// <summary>
        /// 開封演出
        /// </summary>
        [SerializeField]
        private GameObject openLootLayout;

        /// <summary>
        /// 戦場のスクリーンショットのTexture2D
        /// </summary>
        private Texture2D warFieldScreenShotTexture = null;

        /// <summary>
        /// 戦場のスクリーンショットがセットされているかどうか
        /// </summary>
        private bool isWarFieldScreenShotTextureSet = false;

        /// <summary>
        /// When the finished session's war field ID equals LtvWarFieldID, OnPushNextButtonWhenWin
        /// passes LtvSendID to the plugin's sendLtv call.
        /// </summary>
        private const uint LtvWarFieldID = 100104;
        private const int LtvSendID = 6747;

        /// <summary>
        /// Built from the session entry in Initialize, and stays null when no session exists. Lose,
        /// the result controller, FinalizeWarFieldResult and GetSceneSwitch all read it.
        /// </summary>
        private WarFieldResultModel warFieldResultModel = null;

        /// <summary>
        /// Session entry captured in Initialize. The win handler reads its war field ID, and the
        /// exit path reads and updates its finish status and passes it to the logs and the purchase
        /// step.
        /// </summary>
        private UserWarFieldSessionDataEntry userWarFieldSessionDataEntry = null;

        /// <summary>
        /// Never null after Initialize, because GetSceneParameter substitutes a default;
        /// GetGotoWorldMap reads its OnFinalizedWarfieldJob.
        /// </summary>
        private Landetix.Model.SceneParameter.WarFieldResultSceneParameter warFieldResultSceneParameter;

        private void Update()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Initialize()
        {
            global::Debug.Log("initialize");
            base.Initialize();

            // A HUD found under the singleton manager object is destroyed immediately, so it is
            // already gone when the result layout is built.
            GameObject debuggerObject = GameObject.Find(TeldaRel.SingletonManager.ObjName);
            if (debuggerObject != null)
            {
                var HudManager = debuggerObject.GetComponentInChildren<HudManager>();
                if (HudManager != null && HudManager.gameObject != null)
                {
                    DestroyImmediate(HudManager.gameObject);
                }
            }

            // Banks start loading here. The win path later blocks in WaitSoundBank until they
            // report loaded, and GetSceneSwitch unloads them.
            LoadSE();

            // Read before any branch below, because every branch can reach the exit path, which
            // uses this parameter.
            this.warFieldResultSceneParameter = this.GetSceneParameter();

            var userWarFieldSessesionDataEntry = GetUserWarFieldSessesionDataEntry();
            this.userWarFieldSessionDataEntry = userWarFieldSessesionDataEntry;

            // Without a session there is no model either, so the method logs and returns without
            // starting any transition.
            if (userWarFieldSessesionDataEntry == null)
            {
                global::Debug.Log("戦場に入っていないのに、リザルト。例外処理を入れる。");
                return;
            }

            var warFieldResultModel = new WarFieldResultModelBuilder().BuildBySession(userWarFieldSessesionDataEntry);
            this.warFieldResultModel = warFieldResultModel;

            // Any status other than UnFinished skips the result display and goes straight to the
            // exit path; there, a Finalizing status still runs the save steps.
            if (userWarFieldSessesionDataEntry.FinishStatus != UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
            {
                GotoWorldMap();
                return;
            }

            // Only an unfinished session reaches this point. None only logs and stays in the
            // scene, Lose and Timeout share the loss path, and Win starts the reward-opening
            // coroutine.
            switch (userWarFieldSessesionDataEntry.Result)
            {
                case UserWarFieldSessionDataEntry.ResultType.None:
                    global::Debug.Log("勝敗がついていないのに、リザルト。TODO: 例外処理を共通で入れる。");
                    break;
                case UserWarFieldSessionDataEntry.ResultType.Lose:
                    ShowLoseResult();
                    break;

                case UserWarFieldSessionDataEntry.ResultType.Timeout:
                    ShowLoseResult();
                    break;

                case UserWarFieldSessionDataEntry.ResultType.Win:
                {
                    StartCoroutine(ShowOpenWarFieldResult());
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the eight banks that UnloadSE releases; seven of them are also awaited by
        /// WaitSoundBank before the win presentation starts.
        /// </summary>
        private void LoadSE()
        { 
            DeALAudio.Instance.LoadBank("CommonUISE");//タップ
            DeALAudio.Instance.LoadBank("CommonTextSE");//出現・メッセージ送り
            DeALAudio.Instance.LoadBank("Common3DSE");//キャラ出し
            DeALAudio.Instance.LoadBank("WarField3DSE");//銅鑼
            DeALAudio.Instance.LoadBank("WarFieldResultWinBGM");//銅鑼
            DeALAudio.Instance.LoadBank("CommonEffortSE");
            DeALAudio.Instance.LoadBank("GachaCutSE");//ガシャカットイン
            DeALAudio.Instance.LoadBank("CityUISE");//報酬のタップ
        }

        /// <summary>
        /// Releases the banks from LoadSE in reverse order. GetSceneSwitch calls it just before the
        /// scene switch.
        /// </summary>
        private void UnloadSE()
        {
            DeALAudio.Instance.UnloadBank("CityUISE");
            DeALAudio.Instance.UnloadBank("GachaCutSE");//ガシャカットイン
            DeALAudio.Instance.UnloadBank("CommonEffortSE");
            DeALAudio.Instance.UnloadBank("WarFieldResultWinBGM");//銅鑼
            DeALAudio.Instance.UnloadBank("WarField3DSE");//銅鑼
            DeALAudio.Instance.UnloadBank("Common3DSE");//キャラ出し
            DeALAudio.Instance.UnloadBank("CommonTextSE");//出現・メッセージ送り
            DeALAudio.Instance.UnloadBank("CommonUISE");//タップ
        }

        /// <summary>
        /// Marks the model as lost, then runs the same exit path as the other outcomes, with no
        /// result layout shown.
        /// </summary>
        private void ShowLoseResult()
        {
            this.warFieldResultModel.Lose();

            this.GotoWorldMap();
        }

        /// <summary>
        /// 開封演出の表示
        /// 
        /// NOTE: 戦場到達するほどストーリーを読んでいるくらいチュートリアルが終わっているから、
        /// チュートリアル分岐を考慮しない。
        /// </summary>
        private IEnumerator ShowOpenWarFieldResult()
        {
            global::Debug.Log("ShowOpenWarFieldResult");

            // マルチレイアウトに合わせた
            var goOpenLootLayout = GameObject.Instantiate(this.openLootLayout) as GameObject;

            int count = 0;
            // Waits at most 60 frames for the screenshot. If SetFormerSceneScreenShot has not been
            // called by then, the background is given a null texture.
            while (!(this.isWarFieldScreenShotTextureSet) && count < 60)
            {
                count++;
                yield return 0;
            }

            var uiTexture = goOpenLootLayout.transform.FindChild("BackGround/Background_Back").GetComponent<UITexture>();
            uiTexture.mainTexture = this.warFieldScreenShotTexture;
            uiTexture.color = Color.white;

            // When the screen's height-to-width ratio is smaller than the base layout's, the UV
            // rect is cropped to a centred horizontal slice. For example, a base of 0.75 and a
            // screen of 0.5625 give a width of 0.75 and an x offset of 0.125; otherwise the full
            // texture is kept.
            float baseAspectRatio = TeldaRel.CameraController.ScreenSetting.BaseHeight / TeldaRel.CameraController.ScreenSetting.BaseWidth;
            float screenAspectRatio = (float)Screen.height / (float)Screen.width;
            if (baseAspectRatio > screenAspectRatio)
            {
                uiTexture.uvRect = new Rect((1f - screenAspectRatio / baseAspectRatio) / 2.0f,
                                            0.0f,
                                            screenAspectRatio / baseAspectRatio,
                                            1.0f);
            }

            // クリック待ちの待機以外待たずに演出を開始する
            var warFieldResultController = goOpenLootLayout.GetComponent<WarFieldResultController>();
            // The controller gets the model before the handler is attached, so a later press on
            // its next button runs OnPushNextButtonWhenWin.
            warFieldResultController.Initialize(this.warFieldResultModel);
            warFieldResultController.pushNextButton += this.OnPushNextButtonWhenWin;

            // The win presentation waits until every awaited bank is loaded; the inner iterator is
            // stepped by hand, one frame per step.
            var iter = this.WaitSoundBank();
            while (iter.MoveNext())
            {
                yield return 0;
            }

            warFieldResultController.ShowWinnerResult();
        }


        /// <summary>
        /// Polls each bank in turn, yielding a frame while it is still loading, and ends with one
        /// extra frame; it waits with no frame limit.
        /// </summary>
        private IEnumerator WaitSoundBank()
        {
            while (!DeALAudio.Instance.IsBankLoaded("GachaCutSE"))
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("CommonEffortSE"))
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("WarFieldResultWinBGM"))
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("WarField3DSE"))//銅鑼
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("Common3DSE"))//キャラ出し
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("CommonUISE"))//タップ
            {
                yield return null;
            }
            while (!DeALAudio.Instance.IsBankLoaded("CommonTextSE"))//出現・メッセージ送り
            {
                yield return null;
            }
            yield return 0;
        }

        private void OnPushNextButtonWhenLose()
        {
            this.GotoWorldMap();
        }

        /// <summary>
        /// Every branch ends at GotoWorldMap. It goes there directly when the session, the ending
        /// model, the prefab or the instance is missing, and through the ending controller's next
        /// button when the ending is shown.
        /// </summary>
        private void OnPushNextButtonWhenWin()
        {
            if (this.userWarFieldSessionDataEntry != null)
            {
                var warFieldID = this.userWarFieldSessionDataEntry.WarFieldID;

                if (warFieldID == LtvWarFieldID)
                {
                    FoxPlugin.sendLtv(LtvSendID);
                }

                var scenarioEndingBuilder = new ScenarioEndingBuilder();
                // A null ending model skips the ending and goes straight to the exit path.
                var scenarioEndingModel = scenarioEndingBuilder.BuildByWarFieldID(warFieldID);

                if (scenarioEndingModel != null)
                {
                    var path = "Prefabs/ScenarioEnding/ScenarioEnding";
                    var prefab = Resources.Load(path) as GameObject;

                    if (prefab != null)
                    {
                        var gameObject = GameObject.Instantiate(prefab) as GameObject;

                        if (gameObject != null)
                        {
                            var scenarioEndingController = gameObject.GetComponent<ScenarioEndingController>();
                            // The next button is wired before Initialize and Show, so pressing it
                            // at any point after the ending appears returns through GotoWorldMap.
                            scenarioEndingController.pushNextButton += this.GotoWorldMap;
                            scenarioEndingController.Initialize(scenarioEndingModel);
                            scenarioEndingController.Show();
                        }
                        else
                        {
                            this.GotoWorldMap();
                        }
                    }
                    else
                    {
                        this.GotoWorldMap();
                    }
                }
                else
                {
                    this.GotoWorldMap();
                }
            }
            else
            {
                this.GotoWorldMap();
            }
        }

        /// <summary>
        /// 街に戻る
        /// </summary>
        private void GotoWorldMap()
        {
            // Starts the exit coroutine. Every result outcome and both next-button paths end here.
            StartCoroutine(this.GetGotoWorldMap());
        }
        private IEnumerator GetGotoWorldMap()
        {
            // Shared end step, run both by the non-Finalizing shortcut and by a successful
            // purchase.
            Action onFinalize = () =>
            {
                this.FinalizeWarFieldResult();
            };

            var job = this.warFieldResultSceneParameter.OnFinalizedWarfieldJob;
            if (job != null)
            {
                var waitJobStartTime = Time.time;
                LoadingIndicator loadingIndicator = null;

                // The loading indicator opens only if the job is still running more than one
                // second after the wait began, and it closes once the job is done; a quick job
                // shows nothing.
                while (!job.IsDone)
                {
                    if (loadingIndicator == null && Time.time > waitJobStartTime + 1.0f)
                    {
                        loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
                    }
                    yield return null;
                }

                if (loadingIndicator != null)
                {
                    loadingIndicator.Close();
                }
            }

            // Any status other than Finalizing skips the save, log and purchase steps and goes
            // only to the helper reward and scene switch.
            if (this.userWarFieldSessionDataEntry.FinishStatus != UserWarFieldSessionDataEntry.FinishStatusType.Finalizing)
            {
                onFinalize();
                yield break;
            }

            // Unsaved DAO changes are written before the session is cleared, and the loop waits
            // frame by frame until the write reports success.
            if (TeldaRel.Transaction.HeapManager.IsDirtyDaoExists)
            {
                var waitObject = TeldaRel.Transaction.HeapManager.UpdateDirtyDao(false, null, true);
                while (!waitObject.IsSuccess)
                {
                    yield return null;
                }
            }

            // The status is set on the entry held in the field, which the logs and the purchase
            // step below still read after the stored entries are removed.
            this.userWarFieldSessionDataEntry.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Finalized;

            var userWarFieldSessionDataDao = (UserWarFieldSessionData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
            var entry = GetUserWarFieldSessesionDataEntry();
            if (entry != null)
            {
                // The predicate matches every entry, so all stored session entries are removed,
                // not only this one.
                userWarFieldSessionDataDao.RemoveMatchedEntries<UserWarFieldSessionDataEntry>(e => true);
            }
            // CurrentWarFieldIDの削除
            TeldaRel.Transaction.HeapManager.Remove("WarField.CurrentWarFieldID");

            var userModel = ModelFacade.Get<UserModel>();
            global::Debug.Log(userModel.Money);

            // ハドログの送信
            Landetix.HadoopLogs.QuestUseItemLog.Send(this.userWarFieldSessionDataEntry);
            Landetix.HadoopLogs.QuestEndLog.Send(this.userWarFieldSessionDataEntry);

            // GotoWorldMapに含めてしまっているが、本来はリザルト画面のNext.
            var purchase = this.gameObject.AddComponent<Purchase>();
            purchase.Initialize();
            purchase.FinalizePurchase(this.userWarFieldSessionDataEntry, onFinalize, () =>
            {
                this.ShowErrorDialog(() =>
                {
                    Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(Scenes.Title);
                });
            });
        }

        /// <summary>
        /// Returns the first stored session entry whatever its content, since the predicate accepts
        /// all entries. Initialize and the exit path treat a null return as no session.
        /// </summary>
        private UserWarFieldSessionDataEntry GetUserWarFieldSessesionDataEntry()
        {
            var userWarFieldSessionDataDao = (UserWarFieldSessionData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
            return userWarFieldSessionDataDao.GetFirstMatchedEntry<UserWarFieldSessionDataEntry>(e => true);
        }


        private void FinalizeWarFieldResult()
        {
            // ヘルパー人に報酬を送る
            var helperOwnerPlayerID = this.warFieldResultModel.HelperOwnerPlayerID;
            // An ID of 0 skips the reward; any other ID sends it with the friend flag. The scene
            // switch starts in both cases.
            if (helperOwnerPlayerID != 0)
            {
                var isHelperOwnerFriend = this.warFieldResultModel.IsHelperOwnerFriend;
                
                var helpRewardSender = new HelpRewardSender();

                helpRewardSender.SendHelpReward(helperOwnerPlayerID, isHelperOwnerFriend);
            }

            this.StartCoroutine(this.GetSceneSwitch());
        }

        private IEnumerator GetSceneSwitch()
        {
            // Waits out any switch already in progress before unloading sounds and starting its
            // own switch.
            while (SceneSwitchManager.IsSceneSwitching)
                yield return null;

            this.UnloadSE();

            Scenes nextScene;
            // The next scene follows the war field's scenario type, and types not listed fall back
            // to the world scenario.
            switch (this.warFieldResultModel.WarFieldModel.ScenarioTypeName)
            {
                case ScenarioTypeName.EventScenario:
                    nextScene = Scenes.EventScenario;
                    break;

                case ScenarioTypeName.ReinforcementScenario:
                    nextScene = Scenes.ReinforcementScenario;
                    break;

                case ScenarioTypeName.WorldScenario:
                    nextScene = Scenes.WorldScenario;
                    break;

                default:
                    nextScene = Scenes.WorldScenario;
                    break;
            }

            // Until the return-to-world-map tutorial is cleared, the player goes to the City scene
            // instead, whatever the scenario type.
            if (TutorialDirector.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) == false)
            {
                nextScene = Scenes.City;
            }

            Landetix.GameComponent.Common.SceneSwitcher.SwitchScene(nextScene);
        }

        #region IFakeSceneHandler Members

        /// <summary>
        /// 戦場の画面をセットする
        /// </summary>
        /// <param name="screenShot">Screen shot.</param>
        public void SetFormerSceneScreenShot(Texture2D screenShot)
        {
            // The flag is set even for a null screenshot, which ends the wait in
            // ShowOpenWarFieldResult early.
            this.isWarFieldScreenShotTextureSet = true;
            this.warFieldScreenShotTexture = screenShot;
        }
        #endregion


        #region SceneRoot members

        protected override void OnSceneTransitionFinished()
        {
        }

        #endregion

        private void PlayBGM()
        {
        }

        private void StopBGM()
        {
        }



        /// <summary>
        /// Opens an OK-only alert with two localized texts over a gray mask; onClickOk runs when OK
        /// is pressed.
        /// </summary>
        private void ShowErrorDialog(Action onClickOk)
        {
            var dialog = AlertDialog.OpenOk(null, TeldaRel.Localize.Text.Get("error.default_error_message"), TeldaRel.Localize.Text.Get("error.return_to_title", string.Empty, string.Empty), onClickOk);
            dialog.GrayMask = true;
        }


        /// <summary>
        /// Takes the parameter passed by the previous scene's switch. When none was passed, a
        /// default built with null is used, so later reads of the field need no null check.
        /// </summary>
        private Landetix.Model.SceneParameter.WarFieldResultSceneParameter GetSceneParameter()
        {
            var sceneParam = SceneSwitcher.GetAndDestroyParam<Landetix.Model.SceneParameter.WarFieldResultSceneParameter>();
            if (sceneParam == null)
            {
                sceneParam = new Landetix.Model.SceneParameter.WarFieldResultSceneParameter(null);
            }
            return sceneParam;
        }
    }
}
