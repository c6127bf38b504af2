/*
 * Ends a war field session. It takes the first session entry from the heap and plays the win or
 * lose cut scenes. Then either a WarFieldChain component on the controller finishes the work, or
 * this class runs its own path: a retire cut-in, a choice of the next scene, and an optional
 * friend request to the helper. With no chain, a background job starts before the cut scenes so it
 * runs alongside them, and it is awaited before the session is finalized. Every scene switch waits
 * until all registered wait conditions return true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.WarField;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.SceneParameter;
using Landetix.HadoopLogs;
using Landetix.GameComponent.Friend;
using Landetix.Model.Friend;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.CutScene;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.WarField.Model.Player;

namespace Landetix.GameComponent.WarField.Command
{
    public class FinalizedCommand : CommandBase
    {
        /// <summary>
        /// True from the start of the cut-in in FinalizeWarFieldRoutine until its completion
        /// callback runs. SwitchScene waits on it through the condition added after the cut-in
        /// routine returns.
        /// </summary>
        private bool isPlayingCutIn;
        /// <summary>
        /// Predicates polled every frame by SwitchScene. The switch goes ahead only on a frame
        /// where every one returns true. The list is created inside Execute, so conditions can only
        /// be added once Execute has started.
        /// </summary>
        private List<System.Func<bool>> sceneSwitchWaitConditions;

        public FinalizedCommand() : base() { }

        public void AddSceneSwitchWaitCondition(System.Func<bool> condition)
        {
            // Needs Execute to have created the list first, or this Add hits a null list.
            sceneSwitchWaitConditions.Add(condition);
        }

        public override IEnumerator Execute()
        {
            // Only the first session entry is used. A missing DAO and an empty entry list both end
            // the command with an exception before anything is played.
            var userWarFieldSessionDataDao = (UserWarFieldSessionData)HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
            var sessions = userWarFieldSessionDataDao != null ? userWarFieldSessionDataDao.Entries<UserWarFieldSessionDataEntry>() : null;
            if (sessions == null || sessions.Count == 0)
            {
                throw new System.Exception("UserWarFieldSessionDataEntry not found.");
            }
            var session = sessions[0];

            sceneSwitchWaitConditions = new List<System.Func<bool>>();

            // isRetire becomes true only when a winner is set and is one of the opponents of side
            // 1. With no winner it stays false and the win cut scenes play.
            bool isRetire = false;
            if ((WarField.WinnerPlayer != null)
                && (WarField.GetOpponentPlayersBySide(1).Contains(WarField.WinnerPlayer)))
            {
                isRetire = true;
            }

            // The presence of this component picks the finalization path: the chain's own
            // FinalizeWarField, or the local FinalizeWarField below.
            var chain = WarFieldController.gameObject.GetComponent<WarFieldChain>();

            IJob backgroundJob = null;
            if (chain == null)
            {
                // Started before the cut scenes so the job's work overlaps them. With a chain,
                // backgroundJob stays null and the later wait returns at once.
                backgroundJob = StartBackgroundJob(session);
            }

            yield return StartCoroutine(PlayCutSceneRoutine(isRetire));

            bool shouldFinalizeSession = true;
            Scenes? targetScene = null;
            string transitionPrefab = string.Empty;

            // Starts at 1 and the chosen finalizer's callback decrements it once, so the loop
            // below ends on the first frame after that callback has run.
            int waitCount = 1;

            if (chain != null)
            {
                chain.FinalizeWarField(WarField, session, (shouldFinalizeSessionResult, targetSceneResult, transitionPrefabResult) => {
                    shouldFinalizeSession = shouldFinalizeSessionResult;
                    targetScene = targetSceneResult;
                    transitionPrefab = transitionPrefabResult;

                    waitCount --;
                });
            } else {
                FinalizeWarField(isRetire, session, backgroundJob, (shouldFinalizeSessionResult, targetSceneResult) => {
                    shouldFinalizeSession = shouldFinalizeSessionResult;
                    targetScene = targetSceneResult;

                    waitCount --;
                });
            }

            while (waitCount > 0)
            {
                yield return null;
            }

            // Runs once the finalizer has reported, whether or not the session is finalized
            // afterwards.
            WarField.FinalizeCommandDispatcher();

            // When shouldFinalizeSession is true the finalizer must supply a scene. A null
            // targetScene would make .Value throw InvalidOperationException.
            if (shouldFinalizeSession == true)
            {
                yield return StartCoroutine(WaitBackgroundJobRoutine(backgroundJob));
                yield return StartCoroutine(FinalizeSessionRoutine(session, targetScene.Value, transitionPrefab));
            }
        }

        private IJob StartBackgroundJob(UserWarFieldSessionDataEntry session)
        {
            // Must run before the job is created, because CreateOnFinalizedWarFieldJob reads the
            // helper model from the heap to decide whether to add the last-help-time job.
            StoreHelperFriendCharacterModel(session);

            IJob backgroundJob = CreateOnFinalizedWarFieldJob();
            if (backgroundJob != null)
            {
                JobManager.Run(backgroundJob);
            }

            return backgroundJob;
        }

        // 戦闘国終了演出
        private IEnumerator PlayCutSceneRoutine(bool isRetire)
        {
            bool isStoppingTalk = true;
            // The cut scenes wait until the background character talk has fully stopped, signalled
            // by its callback.
            WarFieldController.GetComponent<Landetix.GameComponent.WarField.Controller.BackgroundCharacterTalkController>().Stop(() => {
                isStoppingTalk = false;  
            });
            while (isStoppingTalk)
            {
                yield return null;
            }

            List<ICutScene> cutScenes = null;
            if (isRetire)
            {
                // The lost BGM is started only on retire. A win keeps the current music.
                WarFieldController.GetComponent<WarFieldAudioController>().PlayLostBGM();
                cutScenes = WarField.GetCutScenes(Landetix.Model.WarField.WarFieldEventType.Lose);
            }
            else
            {
                cutScenes = WarField.GetCutScenes(Landetix.Model.WarField.WarFieldEventType.Win);
            }

            if (cutScenes == null
                || cutScenes.Count == 0)
            {
                // With no cut scenes for the outcome, a fixed half-second pause takes their place.
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                bool isCutSceneDone = false;
                WarFieldController.PlayCutScene(cutScenes, () => {
                    isCutSceneDone = true;
                });
                while (isCutSceneDone == false)
                {
                    yield return null;
                }

                // Waits one more frame after the cut scene reports done before returning.
                yield return null;
            }
        }

        private IEnumerator PlayCutInRoutine(bool isRetire, System.Action onCutInCompleted)
        {
            // A user player without a GemHandler counts as zero consumed gems, so a retire then
            // takes the short Take1 branch.
            var userPlayer = WarField.GetPlayerBySide(Side.User);
            var gemHandler = userPlayer.GetGameObject().GetComponent<GemHandler>();
            uint consumedGemAmount = 0;
            if (gemHandler != null)
            {
                consumedGemAmount = gemHandler.ConsumedGemAmount;
            }

            if (isRetire == false)
            {
                // On a non-retire this runs synchronously, so isPlayingCutIn is already false when
                // the wait condition is added.
                onCutInCompleted();
            }
            else
            {
                var cutInPrefab = Resources.Load<GameObject>("Prefabs/WarField/CutIn/RetireWarField");
                var curInGameObject = NGUITools.AddChild(WarFieldController.GetComponentInChildren<UIRoot>().gameObject, cutInPrefab);

                var cutInController = curInGameObject.GetComponent<RetireCutInController>();
                cutInController.Initialize(false);

                Singleton<DeALAudio>.Instance.Play("WarField3DSE", "Retire");

                // Example: ConsumedGemAmount 0 plays Take1 only. Any other amount plays Take2,
                // shows the gem confirmation dialog, then plays Take3.
                if (consumedGemAmount == 0)
                {
                    cutInController.TakeName = "Take1";
                    // PlayThenWait receives the completion callback, and this routine ends right
                    // after the call. That is why FinalizeWarFieldRoutine guards the scene switch
                    // with a wait condition instead of relying on the yield.
                    cutInController.PlayThenWait(onCutInCompleted, 1.5f);
                }
                else
                {
                    bool playingFirstCutIn = true;
                    cutInController.TakeName = "Take2";
                    cutInController.Play(() =>
                    {
                        playingFirstCutIn = false;
                    });
                    while (playingFirstCutIn)
                    {
                        yield return null;
                    }

                    bool waitingDialog = true;
                    // The dialog is shown over a background with the HUD and footer left visible.
                    // Take3 starts only after its close callback.
                    var gemConsumptionConfirmationDialogController = WarFieldController.UIRootController.GemConsumptionConfirmationDialogController;
                    gemConsumptionConfirmationDialogController.ShowBackgroundOnShow = true;
                    gemConsumptionConfirmationDialogController.HideHudBeforeShow = false;
                    gemConsumptionConfirmationDialogController.HideFooterBeforeShow = false;
                    gemConsumptionConfirmationDialogController.Show(() => {
                        waitingDialog = false;
                    }, null);
                    while (waitingDialog)
                    {
                        yield return null;
                    }

                    cutInController.TakeName = "Take3";
                    cutInController.PlayThenWait(onCutInCompleted, 1.5f);
                }
            }
        }

        // 戦場国終了処理
        private void FinalizeWarField(
            bool isRetire,
            UserWarFieldSessionDataEntry session,
            IJob backgroundJob,
            System.Action<bool, Scenes?> callback
        ) {
            // Returns immediately. The callback fires later from the coroutine, which Execute
            // waits for through waitCount.
            StartCoroutine(FinalizeWarFieldRoutine(isRetire, session, backgroundJob, callback));
        }

        /// <summary>
        /// Checks run in this order: the cut-in, a win still UnFinished, the tutorial status, the
        /// scenario type, the world-map tutorial, and the friend request. The first two exits
        /// report false so Execute skips session finalization.
        /// </summary>
        private IEnumerator FinalizeWarFieldRoutine(
            bool isRetire,
            UserWarFieldSessionDataEntry session,
            IJob backgroundJob,
            System.Action<bool, Scenes?> callback
        ) {
            isPlayingCutIn = true;
            yield return StartCoroutine(PlayCutInRoutine(isRetire, () => {
                isPlayingCutIn = false;
            }));

            AddSceneSwitchWaitCondition(() => !isPlayingCutIn);

            GameObject warFieldGO = WarFieldController.gameObject;

            var scene = Scenes.WarFieldResult;
            var transitionPrefab = "FakeAdditionalSceneTransition";

            // A win still UnFinished goes to the result scene with the background job as the scene
            // parameter. The job is not awaited here and the session is not finalized here.
            if (session.Result == UserWarFieldSessionDataEntry.ResultType.Win
                && session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
            {
                object sceneParameter = new WarFieldResultSceneParameter(backgroundJob);
                WarFieldController.StartCoroutine(SwitchScene(scene, transitionPrefab, sceneParameter));
                callback(false, null);
                yield break;
            }

            scene = Scenes.WorldScenario;
            transitionPrefab = string.Empty;

            // In a tutorial the battle result is dropped, the session is marked Discarded, and the
            // WarField scene is loaded again.
            var tutorialStatus = warFieldGO.GetComponent<TutorialStatus>();
            if (tutorialStatus != null)
            {
                HeapManager.Remove("WarField.BattleResult");
                session.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Discarded;
                scene = Scenes.WarField;

                WarFieldController.StartCoroutine(SwitchScene(scene, transitionPrefab));
                callback(false, null);
                yield break;
            }

            var warFieldResultModel = new WarFieldResultModelBuilder().BuildBySession(session);
            // Any scenario type not listed falls back to WorldScenario.
            switch (warFieldResultModel.WarFieldModel.ScenarioTypeName)
            {
                case ScenarioTypeName.EventScenario:
                    scene = Scenes.EventScenario;
                    break;
                case ScenarioTypeName.ReinforcementScenario:
                    scene = Scenes.ReinforcementScenario;
                    break;
                case ScenarioTypeName.WorldScenario:
                    scene = Scenes.WorldScenario;
                    break;
                default:
                    scene = Scenes.WorldScenario;
                    break;
            }

            // While the return-to-world-map tutorial is not cleared, City replaces the scene
            // picked above.
            if (Singleton<TutorialDirector>.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) == false)
            {
                scene = Scenes.City;
            }

            // A session still UnFinished here cannot be a win, because win plus UnFinished returned
            // earlier, so it is recorded as a loss.
            if (session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.UnFinished)
            {
                warFieldResultModel.Lose();
            }

            bool hasFinishedRequest = false;
            // When there is no helper model, or its owner is already a friend, this completes at
            // once. Otherwise it waits for the request view to close.
            OpenSendRequestView(() => {
                hasFinishedRequest = true;
            });
            while (hasFinishedRequest == false)
            {
                yield return null;
            }

            // This is the only path that reports true, and it always passes a non-null scene.
            callback(true, scene);
        }

        private IEnumerator WaitBackgroundJobRoutine(IJob backgroundJob)
        {
            if (backgroundJob == null)
            {
                yield break;
            }

            // The indicator appears only after more than one second. Example: a job done in 0.8 s
            // shows none, while a job taking 3 s shows it from about 1 s until it finishes.
            float waitJobStartTime = Time.time;
            LoadingIndicator loadingIndicator = null;

            while (!backgroundJob.IsDone)
            {
                if (loadingIndicator == null && Time.time > (waitJobStartTime + 1))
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

        private IEnumerator FinalizeSessionRoutine(UserWarFieldSessionDataEntry session, Scenes scene, string transitionPrefab)
        {
            // Shared by the direct path and the purchase success path. It removes the current war
            // field ID and then switches scenes.
            System.Action onFinalize = () => {
                HeapManager.Remove("WarField.CurrentWarFieldID");
                WarFieldController.StartCoroutine(SwitchScene(scene, transitionPrefab));
            };

            // Sessions not in Finalizing skip the server-side steps and switch scenes straight
            // away.
            if (session.FinishStatus != UserWarFieldSessionDataEntry.FinishStatusType.Finalizing)
            {
                onFinalize();
                yield break;
            }

            if (HeapManager.IsDirtyDaoExists)
            {
                // Dirty data is written before the session is marked Finalized. The loop ends only
                // when IsSuccess turns true.
                IWaitObject waitObject = HeapManager.UpdateDirtyDao(false, null, true);
                while (waitObject.IsSuccess == false)
                {
                    yield return null;
                }
            }

            session.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.Finalized;

            var userWarFieldSessionDataDao = (UserWarFieldSessionData)HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
            // The predicate matches every entry, so all session entries are removed, not only this
            // session.
            userWarFieldSessionDataDao.RemoveMatchedEntries<UserWarFieldSessionDataEntry>(entry => true);

            QuestUseItemLog.Send(session);
            QuestEndLog.Send(session);

            var warFieldGO = WarFieldController.gameObject;
            // A Purchase component is added to the war field object. Success runs onFinalize, and
            // failure shows the error dialog and goes back to Title.
            var purchase = warFieldGO.AddComponent<Purchase>();
            purchase.Initialize();
            purchase.FinalizePurchase(
                session,
                onFinalize,
                () => {
                    ShowErrorDialog(() => {
                        WarFieldController.StartCoroutine(SwitchScene(Scenes.Title, string.Empty));
                    });
                }
            );
        }

        private IEnumerator SwitchScene(Scenes scene, string transitionPrefab, object sceneParameter = null)
        {
            // Audio is stopped before waiting, so the remaining cut-in plays without music.
            WarFieldController.GetComponent<WarFieldAudioController>().Stop();

            int waitCount;
            while(true)
            {
                waitCount = 0;
                // Counts the conditions still false on this frame. Zero means all are met.
                sceneSwitchWaitConditions.ForEach(condition => {
                    if (!condition())
                    {
                        waitCount++;
                    }
                });

                if (waitCount == 0)
                {
                    break;
                }

                yield return null;
            }

            int tryCount = 0;
            // Example: every call fails, so tryCount reaches 50 on the fiftieth call and throws.
            // That is 50 attempts with 49 pauses of 0.2 s, about 9.8 s.
            while (!SceneSwitcher.SwitchScene(scene, sceneParameter, transitionPrefab))
            {
                tryCount++;
                if (tryCount >= 50)
                {
                    throw new System.Exception("SceneSwitcher.SwitchScene failed.");
                }

                bool isDone = false;
                // The delay runs on WarFieldController rather than on this command.
                WarFieldController.StartCoroutine(Wait(0.2f, () => {
                    isDone = true;
                }));

                while (!isDone)
                {
                    yield return null;
                }
            }
            // Releases the touch guards only after a switch has succeeded.
            TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");

            yield break;
        }

        private IEnumerator Wait(float time, System.Action callback)
        {
            yield return new WaitForSeconds(time);
            callback();
        }

        private void ShowErrorDialog(System.Action onClickOk)
        {
            var alertDialog = AlertDialog.OpenOk(null, Text.Get("error.default_error_message"), Text.Get("error.return_to_title", string.Empty, string.Empty), onClickOk);
            // The dialog's only button runs onClickOk.
            alertDialog.GrayMask = true;
        }

        private void StoreHelperFriendCharacterModel(UserWarFieldSessionDataEntry session)
        {
            // ヘルパー情報は、Finalize時に revisionが更新されないので古い情報が残ってしまう可能性がある
            // 暫定対策：Finalize後に必ず削除するようにする
            HeapManager.Remove("WarField.HelperFriendCharacterModel");

            // Only the first helper is used. With no helpers, an owner ID of 0, or no matching
            // helper data, the method returns with the key already removed. Later readers then get
            // null, which skips both the friend request and the last-help-time job.
            var helpers = session.Statistic.Helpers;
            if (helpers == null || helpers.Count == 0)
            {
                Debug.LogError("Could not found helper info in UserWarfieldSessionDataEntry.");
                return;
            }

            var helper = helpers[0];
            var helperOwnerPlayerID = helper.OwnerUserID;
            if (helperOwnerPlayerID == 0)
            {
                Debug.LogError("HelperOwnerPlayerID in UserWarfieldSessionDataEntry is invalid.");
                return;
            }

            var userHelperDataDao = TeldaRel.Transaction.Dao.GetInstance<UserHelperData>();
            var userHelperDataEntry = userHelperDataDao.GetFirstMatchedEntry<UserHelperDataEntry>(x => x.PlayerID == helperOwnerPlayerID);
            if (userHelperDataEntry == null)
            {
                Debug.LogError(string.Format("Could not find UserHelperDataEntry. PlayerID:{0}", helperOwnerPlayerID));
                return;
            }

            var friendCharacterModelBuilder = new FriendCharacterModelBuilder();
            var friendCharacterModel = friendCharacterModelBuilder.BuildByOnlyUserHelperDataEntry(userHelperDataEntry);

            // Stored for OpenSendRequestView and CreateOnFinalizedWarFieldJob, which read it under
            // the same key.
            HeapManager.Add("WarField.HelperFriendCharacterModel", friendCharacterModel);
        }

        private void OpenSendRequestView(System.Action onFinish)
        {
            var friendCharacterModel = HeapManager.Get("WarField.HelperFriendCharacterModel") as FriendCharacterModel;
            // The request view is offered only for a helper whose owner is not yet a friend.
            if (friendCharacterModel == null || friendCharacterModel.IsOwnerFriend == true)
            {
                onFinish();
                return;
            }

            StartCoroutine(OpenSendRequestViewInternal(friendCharacterModel, onFinish));
        }

        private IEnumerator OpenSendRequestViewInternal(FriendCharacterModel friendCharacterModel, System.Action onFinish)
        {
            var root = Landetix.GameComponent.Common.UI.UIMisc.GetUIRoot("2DUI");
            if (root == null)
            {
                // onFinish is still called here, so the waiting FinalizeWarFieldRoutine does not
                // stall.
                Debug.LogError("Could not find UIRoot whose layer is 2DUI.");
                onFinish();
                yield break;
            }

            var parentGO = root.gameObject;
            var viewPrefab = Resources.Load("Prefabs/Friend/SendRequestToHelperView", typeof(GameObject)) as GameObject;
            var viewGO = NGUITools.AddChild(parentGO, viewPrefab);
            var sendRequestToHelperView = viewGO.GetComponent<SendRequestToHelperView>();
            sendRequestToHelperView.Initialize(friendCharacterModel);

            // Closing the view resumes FinalizeWarFieldRoutine and locks input again for the rest
            // of the finalization.
            sendRequestToHelperView.OnDialogClosed += () => {
                onFinish();
                WarFieldController.UIRootController.LockInput();
            };

            // The view opens 1.2 s after it is created, and input is unlocked only once it is
            // open.
            yield return new WaitForSeconds(1.2f);

            sendRequestToHelperView.Open();

            WarFieldController.UIRootController.UnlockInput();
        }

        private IJob CreateOnFinalizedWarFieldJob()
        {
            // Jobs are added in this order: rarity update, last help time only for a helper who is
            // already a friend, then the helper update.
            var serializeJob = new SerializeJob("OnFinarizedWarfield");

            var job1 = new Job(() => {
                var updater = new CharacterRarityUpdater();
                updater.UpdateCharacterRarity();
            }, "UpdateCharacterRarity");
            serializeJob.AddJob(job1);

            var friendCharacterModel = HeapManager.Get("WarField.HelperFriendCharacterModel") as FriendCharacterModel;
            if (friendCharacterModel != null && friendCharacterModel.IsOwnerFriend == true)
            {
                var job = new UpdateLastHelpTimeJobCreator().Create(friendCharacterModel);
                serializeJob.AddJob(job);
            }

            var job4 = new UpdateHelperJobCreator().Create();
            serializeJob.AddJob(job4);

            return serializeJob;
        }
    }
}
