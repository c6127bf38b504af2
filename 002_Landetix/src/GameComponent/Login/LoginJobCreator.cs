/*
 * Builds the job trees that run the login sequence and the asset and data loading before the title
 * screen. Create returns a JobComposer holding a main chain (player ID setup, data loading, asset
 * and DeAL setup, then an error-dialog job) and a sub chain that downloads asset bundles, removes
 * stale files and loads the remaining master data. Both chains gate on the same player-and-data
 * job, and they share one asset bundle download job that the sub chain runs and the main chain
 * polls by priority. A PlayerIdStatus object is shared so that one job's snapshot of the player ID
 * decides whether a later job creates the player. Low-spec or non-LAN devices get a fully serial
 * layout, and other devices overlap loading in parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.AssetBundle;
using TeldaRel.DeAL;
using TeldaRel.Security;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Message;
using Landetix.GameComponent.Title;
using Landetix.Library;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Login
{
    public static class LoginJobCreator
    {
        /// <summary>
        /// Application ID passed to the crash reporter's Init in TrackingPlayer.
        /// </summary>
        private const string CrittercismAppID = "YOUR_CRITTERCISM_APP_ID";
        /// <summary>
        /// Static so that the crash reporter init and log callback registration happen once per
        /// process, even when Create is called again on a later return to the title.
        /// </summary>
        private static bool registeredExceptionHandler = false;

        /// <summary>
        /// ログイン周りを処理する JobComposer を作成する
        /// </summary>
        /// <param name="alternativePriorityDaoJobCreator">設定するとデータ読み込みを変更できる</param>
        /// <param name="alternativeMasterDaoJobCreator">設定するとデータ読み込みを変更できる</param>
        /// <param name="alternativeOtherJobCreator">設定するとデータ読み込みを変更できる</param>
        public static JobComposer Create(
            TitleSceneParam titleParam = null,
            Action onGetMasterDone = null,
            JobListProgressNotifier jobListProgressNotifier = null,
            TitleTransitionController titleTransitionController = null,
            Func<IJob> alternativePriorityDaoJobCreator = null,
            Func<IJob> alternativeMasterDaoJobCreator = null,
            Func<IJob> alternativeOtherJobCreator = null)
        {
            // Every builder below adds jobs to the notifier, so a fresh one is made when none is
            // given.
            if (jobListProgressNotifier == null)
            {
                jobListProgressNotifier = new JobListProgressNotifier();
            }

            // For these two return types no login work is built: both chains are empty and there
            // is no download job, so the composer finishes at once.
            if (titleParam != null && (titleParam.ReturnToTitleType == ReturnToTitleType.None || titleParam.ReturnToTitleType == ReturnToTitleType.Close))
            {
                SerializeJob mainJob = new SerializeJob("titleLoadJob");
                SerializeJob subJob = new SerializeJob("allAssetProcessJob");
                return new JobComposer(mainJob, subJob, null, titleParam, jobListProgressNotifier);
            }

            if (titleTransitionController != null)
            {
                // Turns on the mode that CheckHiddenCommandJob reads; without it, holding the
                // screen at startup is never checked.
                titleTransitionController.IsEnabledInitializedMode = true;
            }
            SakashoManager.CreateInstance();
            // Shared state: the PlayerIdStatus job stores the new-player flag, and the
            // CreatePlayer job reads it later in the same chain.
            PlayerIdStatus playerIdStatus = new PlayerIdStatus();
            IJob initPlayerIDJob = CreateInitPlayerIDJob(playerIdStatus, jobListProgressNotifier, titleTransitionController);

            Action<Exception> handledExceptionLogger = CrittercismAndroid.LogHandledException;
            // Low-spec means a weak device or any connection other than local area network, such
            // as mobile data or none. This one flag picks serial loading and decides whether the
            // other-data jobs report progress.
            bool isLowSpec = DeviceInfo.IsLowSpecDevice || Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork;

            // A caller-supplied creator replaces the default player-data and priority-master
            // loading. The alternative other-data job gets no progress notifier.
            IJob initDaoJob = (alternativePriorityDaoJobCreator != null) ? alternativePriorityDaoJobCreator() : CreateDaoJob(isLowSpec, jobListProgressNotifier, handledExceptionLogger);
            IJob initOtherJob = (alternativeOtherJobCreator != null) ? alternativeOtherJobCreator() : CreateOtherJob(playerIdStatus, isLowSpec ? jobListProgressNotifier : null);
            // The one download job is given to both chains: the all-asset chain runs it and the
            // asset-and-DeAL chain only polls it through AssetPriorityWaiter.
            AsyncJob<IAssetDownloadWaitObject> assetBundleDownloadJob = new AsyncJob<IAssetDownloadWaitObject>(AssetBundleFetchAndSave, "AssetBundleDownload");

            SerializeJob titleLoadJob;
            SerializeJob allAssetProcessJob;

            LogManager.CrashLogger = CrittercismAndroid.LogHandledException;

            // Shared by both chains through WaitJobRoutine. The log line is only written when a
            // callback was given.
            Action<IJob> onAssetProcessCallback = (IJob job) =>
            {
                if (onGetMasterDone != null)
                {
                    onGetMasterDone();
                    Debug.Log(String.Format("JobType:{0} isDone:{1} isSuccess:{2}", job.Name, job.IsDone, job.IsSuccess));
                }
            };

            // Serial layout: player ID, data access objects and other data all finish before
            // either chain leaves its wait step, so only one network-heavy step runs at a time.
            if (isLowSpec)
            {
                SerializeJob initPlayerAndDaoAndOtherJob = new SerializeJob("initPlayerAndDaoAndOtherJob");
                initPlayerAndDaoAndOtherJob.AddJob(initPlayerIDJob, false);
                initPlayerAndDaoAndOtherJob.AddJob(initDaoJob, false);
                initPlayerAndDaoAndOtherJob.AddJob(initOtherJob, false);

                allAssetProcessJob = CreateAllAssetProcessJob(initPlayerAndDaoAndOtherJob, assetBundleDownloadJob, onAssetProcessCallback, alternativeMasterDaoJobCreator, isLowSpec);
                SerializeJob assetAndDealProcessJob = CreateAssetAndDealProcessJob(initPlayerAndDaoAndOtherJob, assetBundleDownloadJob, jobListProgressNotifier, onAssetProcessCallback);
                SerializeJob titleJob = new SerializeJob("TitleJob");
                titleJob.AddJob(initPlayerAndDaoAndOtherJob, false);
                titleJob.AddJob(assetAndDealProcessJob, false);
                titleLoadJob = new SerializeJob("TitleLoadJob");
                // The top-level job is registered with the notifier as well as the leaf jobs added
                // in the builders.
                jobListProgressNotifier.Add(titleLoadJob);
                titleLoadJob.AddJob(titleJob, false);
                // The error job is given titleJob as its target and added with true, unlike the
                // other steps, which are added with false.
                titleLoadJob.AddJob(new AsyncErrorTransactionJob(titleJob, "TitleErrorDialogJob", HandlerInitializer.TxnCommReturnToTitleOnlyWithUserID, handledExceptionLogger), true);
            }
            else
            {
                // Parallel layout: only player ID and data access objects gate the chains, and
                // other data loads after the asset and DeAL step inside titleJob.
                SerializeJob initPlayerAndDaoJob = new SerializeJob("initPlayerAndDaoJob");
                initPlayerAndDaoJob.AddJob(initPlayerIDJob, false);
                initPlayerAndDaoJob.AddJob(initDaoJob, false);

                allAssetProcessJob = CreateAllAssetProcessJob(initPlayerAndDaoJob, assetBundleDownloadJob, onAssetProcessCallback, alternativeMasterDaoJobCreator, isLowSpec);
                SerializeJob assetAndDealProcessJob = CreateAssetAndDealProcessJob(initPlayerAndDaoJob, assetBundleDownloadJob, jobListProgressNotifier, onAssetProcessCallback);
                // The parallel job holds just the asset-and-DeAL chain here, while the sub chain
                // returned in the composer runs alongside it.
                ParallelJob parallelAfterInitPlayer = new ParallelJob("AfterInitPlayer");
                parallelAfterInitPlayer.AddJob(assetAndDealProcessJob);
                SerializeJob titleJob = new SerializeJob("TitleJob");
                titleJob.AddJob(initPlayerAndDaoJob, false);
                titleJob.AddJob(parallelAfterInitPlayer, false);
                titleJob.AddJob(initOtherJob, false);
                titleLoadJob = new SerializeJob("TitleLoadJob");
                jobListProgressNotifier.Add(titleLoadJob);
                titleLoadJob.AddJob(titleJob, false);
                titleLoadJob.AddJob(new AsyncErrorTransactionJob(titleJob, "TitleErrorDialogJob", HandlerInitializer.TxnCommReturnToTitleOnlyWithUserID, handledExceptionLogger), true);
            }

            // The caller gets the main chain, the sub chain and the shared download job, and is
            // expected to run them through the composer.
            return new JobComposer(titleLoadJob, allAssetProcessJob, assetBundleDownloadJob, titleParam, jobListProgressNotifier);
        }

        // この処理が終わったら、プレイヤーIDが確定している
        // sdkがユーザーIDを登録し終わったかによってInitPlayerID、止まるかが決まる
        private static IJob CreateInitPlayerIDJob(PlayerIdStatus playerIdStatus, JobListProgressNotifier jobListProgressNotifier, TitleTransitionController titleTransitionController)
        {
            // The steps run in the order added. Each later step depends on state the earlier ones
            // leave, such as PlayerId being set before TrackingPlayer.
            SerializeJob sakashoInit = new SerializeJob("InitPlayerIDJob");

            // HandlerInitializerをセットアップ
            IJob initHandler = new Job(HandlerInitializer.Setup, "HandlerInitializer");
            sakashoInit.AddJob(initHandler, false);
            jobListProgressNotifier.Add(initHandler);

            // プレイヤーを取得する
            IJob getPlayerStatus = new TransactionJob(new SakashoGetPlayerStatus(null), "GetPlayerStatus", null, null);
            sakashoInit.AddJob(getPlayerStatus, false);
            jobListProgressNotifier.Add(getPlayerStatus);

            // デバイス移行時は起動失敗させる
            // CreatePlayerをする前に確認を挟むことで逐次チェック処理を減らせる
            IJob deviceCheck = new AsyncJob<AsyncResult>(CheckDeviceChange, "CheckDeviceChange");
            sakashoInit.AddJob(deviceCheck, false);
            jobListProgressNotifier.Add(deviceCheck);

            // プレイヤーIDが変更されていたか
            IJob initPlayerID = new Job(playerIdStatus.Call, "PlayerIdStatus");
            sakashoInit.AddJob(initPlayerID, false);
            jobListProgressNotifier.Add(initPlayerID);

            // プレイヤーを生成する
            IJob createPlayer = new TransactionJob(
                new SakashoCreatePlayer(null),
                "CreatePlayer",
                null,
                () => playerIdStatus.IsInitializedPlayer);
            sakashoInit.AddJob(createPlayer, false);
            jobListProgressNotifier.Add(createPlayer);

            // デバイスのOSバージョンが対応しているか
            IJob deviceSpecCheck = new AsyncJob<AsyncResult>(CheckDeviceSpec, "CheckDeviceSpec");
            sakashoInit.AddJob(deviceSpecCheck, false);
            jobListProgressNotifier.Add(deviceSpecCheck);

            // プレイヤーIDを特定し終わった事を知らせる
            IJob trackingPlayer = new Job(TrackingPlayer(), "TrackingPlayer");
            sakashoInit.AddJob(trackingPlayer, false);
            jobListProgressNotifier.Add(trackingPlayer);

            // プレイヤーの状態をチェックする
            IJob checkPlayerStateJob = new CheckPlayerStateJob("CheckPlayerState");
            sakashoInit.AddJob(checkPlayerStateJob, false);
            jobListProgressNotifier.Add(checkPlayerStateJob);

            // 隠しコマンドを判定する
            IJob hiddenCommandJob = new CheckHiddenCommandJob(titleTransitionController, "CheckHiddenCommand");
            sakashoInit.AddJob(hiddenCommandJob, false);
            jobListProgressNotifier.Add(hiddenCommandJob);

            bool isSkipSecurityChecker = false;
            if (!isSkipSecurityChecker)
            {
                // SecurityManager を起動し、改ざん検知を始める
                IJob startSecurityChecker = new Job(StartSecurityChecker, "StartSecurityManager");
                sakashoInit.AddJob(startSecurityChecker, false);
                jobListProgressNotifier.Add(startSecurityChecker);
            }

            // 待つ必要がない機能を起動する
            IJob customURLJob = new Job(CustomURLStart, "CustomURLStart");
            sakashoInit.AddJob(customURLJob, false);

            IJob stringPoolJob = new Job(StringPool.Create, "StringPool");
            sakashoInit.AddJob(stringPoolJob, false);

            IJob sdkJob = new AsyncJob<AsyncResult>(SDKJob, "SDKLaunchEvent");
            sakashoInit.AddJob(sdkJob, false);
            jobListProgressNotifier.Add(sdkJob);

            return sakashoInit;
        }

        // デバイス変更を検知する
        private static AsyncResult CheckDeviceChange()
        {
            // The result is completed before it is returned, so the job sees a finished result in
            // the same call.
            AsyncResult result = new AsyncResult();

            // 起動失敗のエラーはデバイス変更時のみ通知する仕様
            if (SakashoLoginSetting.PlayerId == -2)
            {
                result.Finalized(new TransactionError(TransactionError.ErrorType.DeviceChanged, "DeviceChanged", ReturnToTitleType.None));
            }
            else
            {
                result.Finalized(null);
            }

            return result;
        }

        // デバイスが対応しているか判定する
        private static AsyncResult CheckDeviceSpec()
        {
            // The same shape as CheckDeviceChange: an already-completed result, with an error only
            // when DeviceInfo reports the device as unsupported.
            AsyncResult result = new AsyncResult();

            if (DeviceInfo.IsSupportedDevice)
            {
                result.Finalized(null);
            }
            else
            {
                result.Finalized(new TransactionError(TransactionError.ErrorType.NotSupportedDevice, "NotSupportedDevice", ReturnToTitleType.Close));
            }

            return result;
        }

        // android側でSKPlayerIdが保存されていなかったら送っている
        // 本来はSP_API.cs(プラグイン)内で送ってほしい
        private static AsyncResult SDKJob()
        {
            // Completes with no error whatever the launch event call does, so this step never
            // fails the chain unless the call throws.
            AsyncResult result = new AsyncResult();
            SDKCaller.SendLaunchEvent();
            result.Finalized(null);
            return result;
        }

        // Daoを使ったJobを作成する
        private static IJob CreateDaoJob(bool isLowSpec, JobListProgressNotifier jobListProgressNotifier, Action<Exception> exceptionLogger)
        {
            // プレイヤーデータ
            IJob loadPlayerJob = HeapManager.CreateLoadPlayerDataJob(TransactionSetting.PlayerClassFullNames, "LoadPlayerDao", exceptionLogger);
            // The second argument is the number of player class names, so this entry scales with
            // how many classes are loaded.
            jobListProgressNotifier.Add(loadPlayerJob, (uint)TransactionSetting.PlayerClassFullNames.Length);

            // 優先的に使うDao
            string[] priorityMasterClassFullNames = TransactionSetting.GetPriorityMasterClassFullNames();
            // Only the priority masters load here. The rest are fetched later by
            // CreateAllAssetProcessJob's GetMasterDao job.
            IJob getPriorityMasterJob = HeapManager.CreateGetMastersJob(priorityMasterClassFullNames, "GetPriorityMasterDao");
            jobListProgressNotifier.Add(getPriorityMasterJob, (uint)priorityMasterClassFullNames.Length);

            // Serial on low-spec so that player data and priority masters do not load at the same
            // time, and parallel otherwise.
            if (isLowSpec)
            {
                SerializeJob daoJob = new SerializeJob("DaoJob");
                daoJob.AddJob(loadPlayerJob, false);
                daoJob.AddJob(getPriorityMasterJob, false);

                return daoJob;
            }
            else
            {
                ParallelJob daoJob = new ParallelJob("DaoJob");
                daoJob.AddJob(loadPlayerJob);
                daoJob.AddJob(getPriorityMasterJob);

                return daoJob;
            }
        }

        // Other Jobを作成する
        private static IJob CreateOtherJob(PlayerIdStatus playerIdStatus, JobListProgressNotifier jobListProgressNotifier = null)
        {
            // その他のDataの取得

            SerializeJob otherJob = new SerializeJob("OtherJob");

            // ログインボーナスの取得
            IJob fetchLoginBonus = new Job(LoginBonus.FetchLoginBonus(), "FetchLoginBonus");
            otherJob.AddJob(fetchLoginBonus, false);
            if (jobListProgressNotifier != null)
            {
                jobListProgressNotifier.Add(fetchLoginBonus);
            }

            IJob syncMailbox = new Job(MessageTransaction.SyncMailbox(false, null), "SyncMailboxWithInventoryAndMessageQueue");
            otherJob.AddJob(syncMailbox, false);
            if (jobListProgressNotifier != null)
            {
                jobListProgressNotifier.Add(syncMailbox);
            }

            // 仮想通貨の日替わり取得
            IJob getVirtualCurrencyBalanceJob = new TransactionJob(
                new SakashoGetRemainingForCurrencyIds(new int[]{100, 101, 103, 105}),
                "GetVirtualCurrencyBalance",
                null,
                null);

            otherJob.AddJob(getVirtualCurrencyBalanceJob, false);
            if (jobListProgressNotifier != null)
            {
                jobListProgressNotifier.Add(getVirtualCurrencyBalanceJob);
            }

            // 商品の取得
            IJob loadProductsJob = LoadProductsInfo.CreateProducts();
            otherJob.AddJob(loadProductsJob, false);
            if (jobListProgressNotifier != null)
            {
                // Given a fixed weight of 40 rather than the default used for the other steps.
                jobListProgressNotifier.Add(loadProductsJob, 40);
            }

            // 実績の取得
            IJob getAchievementsJob = new TransactionJob(new SakashoGetAchievements(null), "GetAchievements", null, null);
            otherJob.AddJob(getAchievementsJob, false);
            if (jobListProgressNotifier != null)
            {
                jobListProgressNotifier.Add(getAchievementsJob);
            }

            return otherJob;
        }

        // すべてのAssetが読み込まれるまで待つJobを作成する
        private static SerializeJob CreateAllAssetProcessJob(IJob traditionJob, AsyncJob<IAssetDownloadWaitObject> assetBundleDownloadJob, Action<IJob> onAssetProcessCallback, Func<IJob> alternativeMasterDaoJobCreator = null, bool isLowSpec = false)
        {
            // Order: wait for the shared gate job, download asset bundles, remove stale files,
            // load the remaining masters, then signal completion.
            SerializeJob allAssetProcessJob = new SerializeJob("AllAssetProcessJob");

            // Nothing in this chain starts until traditionJob is done, so the download never runs
            // before player ID and data loading finish.
            IJob waitAssetBundleDownload = new WaitJob(traditionJob, "WaitAssetBundleDownloadJob");
            allAssetProcessJob.AddJob(waitAssetBundleDownload, false);

            allAssetProcessJob.AddJob(assetBundleDownloadJob, false);

            // 不要なAssetを削除するJob
            IJob trashRemoveJob = new Job(RemoveTrashFiles(), "RemoveTrashFiles");
            allAssetProcessJob.AddJob(trashRemoveJob, false);

            // 残りのMasterDaoを使う処理
            Func<IJob> creator = (alternativeMasterDaoJobCreator != null) ? alternativeMasterDaoJobCreator : () =>
            {
                // マスターデータ
                string[] masterClassFullNames = TransactionSetting.GetMasterClassFullNames();
                return HeapManager.CreateGetAndMergeMastersJob(masterClassFullNames, "GetMasterDao");
            };
            IJob useMasterDaoJob = creator();
            allAssetProcessJob.AddJob(useMasterDaoJob, false);

            // 同期終わりを通知する
            allAssetProcessJob.AddJob(new Job(WaitJobRoutine(isLowSpec ? (IJob)useMasterDaoJob : trashRemoveJob, onAssetProcessCallback), "Anonymous"), false);

            return allAssetProcessJob;
        }

        /// <summary>
        /// Polls once per frame until the job is done, then passes the job itself to the callback.
        /// A null callback just ends the coroutine.
        /// </summary>
        private static IEnumerator WaitJobRoutine(IJob job, Action<IJob> callback)
        {
            while (!job.IsDone)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback(job);
            }
        }

        // アセットとAsset関連処理が終わるまで待つJobを作成する
        private static SerializeJob CreateAssetAndDealProcessJob(IJob traditionJob, AsyncJob<IAssetDownloadWaitObject> assetBundleDownloadJob, JobListProgressNotifier jobListProgressNotifier, Action<IJob> onAssetProcessCallback)
        {
            SerializeJob assetAndDealProcessJob = new SerializeJob("AssetAndDealProcessJob");

            // Same gate as the sub chain, so the priority wait below starts only after player ID
            // and data loading.
            IJob waitAssetAndDealProcess = new WaitJob(traditionJob, "WaitAssetAndDealProcess");
            assetAndDealProcessJob.AddJob(waitAssetAndDealProcess, false);
            jobListProgressNotifier.Add(waitAssetAndDealProcess);

            // Priority 0 with weight 30: this step ends as soon as the download moves past
            // priority 0 assets, or when the download ends.
            IJob waitAssetPriority = new AssetPriorityWaiter(assetBundleDownloadJob, 0, "WaitingAssetPriority", onAssetProcessCallback);
            assetAndDealProcessJob.AddJob(waitAssetPriority, false);
            jobListProgressNotifier.Add(waitAssetPriority, 30);

            // マスターデータアセット読み込みのためのJob
            IJob prepareMasterDataAssetLoadingJob = MasterDataAssetLoadingJobCreator.Create();
            assetAndDealProcessJob.AddJob(prepareMasterDataAssetLoadingJob, false);

            bool isDeAlSkip = false;
            if (!isDeAlSkip)
            {
                // DeAL周りでjobに積むべきものが出たら以下に
                IJob waitInitDeAlJob = new Job(InitializeDeAL(), "InitializeDeAL");
                assetAndDealProcessJob.AddJob(waitInitDeAlJob, false);
                jobListProgressNotifier.Add(waitInitDeAlJob, 40);
            }

            // Fires the shared callback once the master data asset preparation job is done.
            assetAndDealProcessJob.AddJob(new Job(WaitJobRoutine(prepareMasterDataAssetLoadingJob, onAssetProcessCallback), "Anonymous"), false);

            return assetAndDealProcessJob;
        }

        private static IEnumerator TrackingPlayer()
        {
            // A later call only yields one frame. The ID, init and log callback set here keep
            // their first values.
            if (!registeredExceptionHandler)
            {
                int playerId = SakashoLoginSetting.PlayerId;
                string username = string.Empty;
                // The username is set only for positive player IDs. For example, an ID of 123
                // gives the username "123", while 0 or a negative ID leaves the name unset.
                if (playerId > 0)
                {
                    username = playerId.ToString();
                }
                CrittercismAndroid.Init(CrittercismAppID);

                // ユーザ名を指定したい場合はセット
                if (!string.IsNullOrEmpty(username))
                {
                    CrittercismAndroid.SetUsername(username);
                }

                // ログが出力されると呼ばれる処理を登録
                Application.RegisterLogCallback(ExceptionManager.HandleException);
                registeredExceptionHandler = true;
            }

            // A single frame yield, so this runs as a coroutine-backed Job like the other steps.
            yield return null;
        }

        // カスタムURLのフックを設定 カスタムURL時のダイアログ表示設定
        private static void CustomURLStart()
        {
            // Registers the dialog spawner used when the app is opened through a custom URL.
            CustomURL.Create(AutoDeleteDialog.SpawnCustomURLDialog);
        }

        // SecurityManagerを起動する
        private static void StartSecurityChecker()
        {
            SecurityManager.StartChecker();
        }

        // Assetを取得する
        private static IAssetDownloadWaitObject AssetBundleFetchAndSave()
        {
            // Runs as the body of the shared AsyncJob. The returned wait object exposes
            // CurrentDownloadingAssetPriority, which AssetPriorityWaiter polls.
            return AssetBundleLoader.FetchAllWithPostProcess(
                new IDirectAssetFileProvider[]
                {
                    new AudioFileProvider(),
                    new MovieFileProvider(),
                });
        }

        // 不要になったAssetを削除する
        private static IEnumerator RemoveTrashFiles()
        {
            // 前のフレームで読んだファイルを削除しないように、このフレームは削除しない
            yield return null;

            // Read after the download job in the same serial chain, so it reflects the bundle list
            // fetched by that job.
            AssetBundleInfo[] assetBundleInfos = AssetBundleLoader.GetAllAssetBundleInfos();

            // AssetBundle全体の状況を見てから削除する
            if (assetBundleInfos == null || assetBundleInfos.Length <= 0)
            {
                yield break;
            }

            // 音はロードされる順番はバラバラだが、それでもやらないよりはマシ
            yield return AudioFileProvider.RemoveTrashFiles(assetBundleInfos);
            yield return null;

            yield return MovieFileProvider.RemoveTrashFiles(assetBundleInfos);
            yield return null;
        }

        // DeALの初期化をする
        private static IEnumerator InitializeDeAL()
        {
            // Waits until the audio project is available, but stops waiting when IsEternalStatus
            // is set. In that case the volume step still runs.
            while (!AudioControlManager.AudioProject.IsAvailable)
            {
                if (AudioControlManager.AudioProject.IsEternalStatus)
                {
                    break;
                }
                yield return null;
            }

            // Yields the JobManager.Run result so this coroutine continues only after the volume
            // job it started.
            yield return JobManager.Run(new Job(SetAudioChannelVolume(), "SetAudioChannelVolume"));
        }

        private static IEnumerator SetAudioChannelVolume()
        {
            // The heap entry is looked up by the type's full name string.
            UserSettingData userSettingData = (UserSettingData)HeapManager.Get(typeof(UserSettingData).ToString());
            List<UserSettingDataEntry> entries = userSettingData.Entries<UserSettingDataEntry>();

            UserSettingDataEntry userSetting;
            // Uses the first settings entry. If there is none, a default entry is inserted into
            // the heap data so later readers find one.
            if (entries.Count > 0)
            {
                userSetting = entries[0];
            }
            else
            {
                userSetting = new UserSettingDataEntry();
                userSettingData.InsertEntry(userSetting);
            }

            DeALAudioChannel bgmChannel = DeALAudio.Instance.GetBGMChannel();
            DeALAudioChannel seChannel = DeALAudio.Instance.GetSEChannel();
            DeALAudioChannel voChannel = DeALAudio.Instance.GetVoiceChannel();

            // BGM
            while (!bgmChannel.IsAvailable) yield return null;
            bgmChannel.SetVolume(userSetting.BGMVolume * bgmChannel.InitialVolume);

            // SE
            while (!seChannel.IsAvailable) yield return null;
            seChannel.SetVolume(userSetting.SEVolume * seChannel.InitialVolume);

            // Voice
            while (!voChannel.IsAvailable) yield return null;
            voChannel.SetVolume(userSetting.VoiceVolume * voChannel.InitialVolume);
        }

        // 生成時に成功/失敗を返す関数を使う Job
        public class CheckHiddenCommandJob : ResultfulJob<AsyncResult>
        {
            class CheckHiddenCommandFunction : AsyncFunction<AsyncResult>
            {
                TitleTransitionController titleTransitionController;

                public CheckHiddenCommandFunction(TitleTransitionController titleTransitionController)
                {
                    this.titleTransitionController = titleTransitionController;
                }

                protected override AsyncResult CallFunction()
                {
                    AsyncResult asyncResult = new AsyncResult();

                    // The check runs as a separate job started through JobManager, and the
                    // returned result is completed later from WaitInput.
                    JobManager.Run(new Job(WaitInput(asyncResult), "CheckHiddenCommandWaitInput"));

                    return asyncResult;
                }

                // アプリ起動後、指定した秒数を入力(押しっぱなし停止)状態で保持しているとエラー終了する
                private IEnumerator WaitInput(AsyncResult result)
                {
                    // Stays 0 when there is no controller or init mode is off, so the check passes
                    // at once.
                    float elapsedTime = 0;

                    if (titleTransitionController != null && titleTransitionController.IsEnabledInitializedMode)
                    {
                        // Counts the seconds held using the frame delta time, and stops at the
                        // first frame where the total passes 2. At 60 frames per second that is
                        // after about 121 frames.
                        while (titleTransitionController.IsTouching)
                        {
                            elapsedTime += Time.deltaTime;

                            if (elapsedTime > 2)
                            {
                                break;
                            }
                            yield return null;
                        }
                    }

                    // Releasing at or before 2 seconds ends the loop with the total at most 2, so
                    // the check passes.
                    if (elapsedTime > 2)
                    {
                        result.Finalized(new TransactionError(TransactionError.ErrorType.HiddenCommand, "HiddenCommand", ReturnToTitleType.Close));
                    }
                    else
                    {
                        result.Finalized(null);
                    }

                    yield return null;
                }
            }

            public CheckHiddenCommandJob(TitleTransitionController titleTransitionController, string name = "Anonymous")
            {
                Initialized(new CheckHiddenCommandFunction(titleTransitionController), name);
            }
        }

        /// <summary>
        /// Fails the login chain when the master request for the signature master name fails.
        /// </summary>
        public class CheckPlayerStateJob : ResultfulJob<AsyncResult>
        {
            class CheckSakashoStateFunction : AsyncFunction<AsyncResult>
            {
                private AsyncResult asyncResult;

                public CheckSakashoStateFunction()
                {
                }

                protected override AsyncResult CallFunction()
                {
                    // Stored in a field because the request callbacks below complete it after
                    // CallFunction has returned.
                    this.asyncResult = new AsyncResult();

                    SakashoMaster.GetMasters(
                        new string[] { SecuritySetting.SignatureSha1MasterName },
                        SuccessCallback,
                        ErrorCallback);

                    return this.asyncResult;
                }

                private void SuccessCallback(string jsonString)
                {
                    this.asyncResult.Finalized(null);
                }

                private void ErrorCallback(SakashoError error)
                {
                    // Every request error is reported with SakashoApiCode.Unknown, with the
                    // SakashoError attached.
                    this.asyncResult.Finalized(new TransactionError(SakashoApiCode.Unknown, error));
                }
            }

            public CheckPlayerStateJob(string name="Anonymous")
            {
                Initialized(new CheckSakashoStateFunction(), name);
            }
        }

        // プレイヤーIDの状況
        class PlayerIdStatus
        {
            // 新規ユーザーであるか
            public bool IsInitializedPlayer { get; private set; }

            // プレイヤーIDの状況を更新する
            public void Call()
            {
                // The flag is true for an ID of 0 or below. A value of -2 would also count as new,
                // but CheckDeviceChange fails the chain before this runs in that case.
                IsInitializedPlayer = SakashoLoginSetting.PlayerId <= 0;
            }
        }

        /// <summary>
        /// 内部処理を単純化するために、指定した優先度がジョブで属性付けられたオブジェクトに表示されるまで待つクラス
        /// </summary>
        class AssetPriorityWaiter : ResultfulJob<AsyncResult>
        {
            /// <summary>
            /// Starts a polling coroutine and returns a result that the coroutine completes once
            /// the download passes the given priority or ends.
            /// </summary>
            class AssetPriorityWaiterFunction : AsyncFunction<AsyncResult>
            {
                private AsyncJob<IAssetDownloadWaitObject> assetBundleJob;
                private int priorityNumber;
                private AsyncResult asyncResult;
                private Action<IJob> onAssetProcessCallback;

                public AssetPriorityWaiterFunction(AsyncJob<IAssetDownloadWaitObject> assetBundleJob, int priorityNumber, Action<IJob> onAssetProcessCallback = null)
                {
                    this.assetBundleJob = assetBundleJob;
                    this.priorityNumber = priorityNumber;
                    this.onAssetProcessCallback = onAssetProcessCallback;
                }

                protected override AsyncResult CallFunction()
                {
                    asyncResult = new AsyncResult();

                    JobManager.Run(new Job(Waiting(),"WaitingAssetPriority " + priorityNumber));

                    return asyncResult;
                }

                public IEnumerator Waiting()
                {
                    // Each frame, the check passes once the download has moved to a priority above
                    // priorityNumber. With priorityNumber 0, that is when a priority 1 asset
                    // starts downloading.
                    while (!assetBundleJob.IsDone)
                    {
                        IAssetDownloadWaitObject assetWaitObject = assetBundleJob.AsyncResult;
                        if (assetWaitObject != null && assetWaitObject.CurrentDownloadingAssetPriority > priorityNumber)
                        {
                            asyncResult.Finalized(null);
                        }
                        yield return null;
                    }

                    // When the download ends first, the outcome follows the download job: success,
                    // or its ErrorObj as this step's error.
                    if (assetBundleJob.IsSuccess)
                    {
                        asyncResult.Finalized(null);
                    }
                    else
                    {
                        asyncResult.Finalized(assetBundleJob.ErrorObj);
                    }

                    yield return null;
                }

                // アセットの優先度を利用したコールバック
                private void DoneOnceCallback()
                {
                    if (onAssetProcessCallback != null)
                    {
                        onAssetProcessCallback(assetBundleJob);
                        onAssetProcessCallback = null;
                    }
                }
            }

            public AssetPriorityWaiter(AsyncJob<IAssetDownloadWaitObject> assetBundleJob, int priorityNumber, string name = "Anonymous", Action<IJob> onAssetProcessCallback = null)
            {
                // Wraps the polling function as a ResultfulJob so it can be added to a
                // SerializeJob like the other steps.
                Initialized(new AssetPriorityWaiterFunction(assetBundleJob, priorityNumber, onAssetProcessCallback), name);
            }
        }
    }
}
