/*
 * Runs the end-of-event sequence for the challenge war field. It claims rewards, saves data marked
 * dirty, shows a ranking dialog and then a reward dialog, and finally calls the caller's callback.
 * ProcessRewardAndShowFinalResult starts one coroutine that chains the steps. Each step is started
 * with StartCoroutine and awaited by polling a local flag each frame. The reward claim handler
 * created in the first step supplies the data, schedule and ranking mapper that the later steps
 * read, so Initialize must come first and the steps must run in this order. A delayed loading
 * indicator covers the claim and ranking fetch, and per-instance touch-guard keys block input
 * while each step runs.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Ranking;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
    using Dao = TeldaRel.Transaction.Dao;
    /// <summary>
    /// Must be initialized with a UI root before ProcessRewardAndShowFinalResult, since both
    /// dialogs are added as children of that root.
    /// </summary>
    public class ChallengeWarFieldFinalResultController : GameBehaviour
    {
        /// <summary>
        /// Loaded through Resources.Load the first time each dialog is needed, then kept in the
        /// prefab fields.
        /// </summary>
        const string finalRankingViewPrefabPath = "Prefabs/ChallengeWarField/ChallengeWarFieldFinalRankingView";
        const string finalRewardViewPrefabPath = "Prefabs/ChallengeWarField/ChallengeWarFieldFinalRewardView";

        GameObject uiRootGO;
        LoadingIndicator loadingIndicator;
        ChallengeWarFieldRewardClaimHandler rewardClaimHandler;

        /// <summary>
        /// Set only when the claim handler has data right after Process is called; if either field
        /// is still null, both dialogs are skipped and their callbacks fire at once.
        /// </summary>
        ChallengeWarFieldSchedule schedule;
        ISakashoRankingMapper sakashoRankingMapper;
        /// <summary>
        /// Added as a component on the first ranking display and reused afterwards, so later
        /// displays do not request friends again.
        /// </summary>
        ChallengeWarFieldRankingWithCache rankingWithCache;
        int rankingCacheExpirationInSec;

        GameObject finalRankingViewPrefab;
        ChallengeWarFieldFinalRankingView finalRankingView;
        GameObject finalRewardViewPrefab;
        ChallengeWarFieldFinalRewardView finalRewardView;

        // ランキング結果画面と報酬詳細画面のモーダル時のハンドラ管理のために退避
        System.Action<GameObject> onDialogOpen;
        System.Action<GameObject> onDialogClosed;

        // ローディングインジケータ
        bool isWaitingLoadingIndicator; // ローディングインジケータ待機中フラグ
        GameObject loadingIndicatorParent;
        public float loadingIndicatorDisplayDelay = 0.1f;  // ローディングインジケータ表示待機秒数

        public float LoadingIndicatorDisplayDelay {
            get { return loadingIndicatorDisplayDelay; }
            set { loadingIndicatorDisplayDelay = value; }
        }

        public GameObject LoadingIndicatorParent {
            get { return loadingIndicatorParent; }
            set { loadingIndicatorParent = value; }
        }

        /// <summary>
        /// The instance ID keeps keys distinct between controllers, and OnDestroy rebuilds the same
        /// keys to release guards left by a step that was cut short.
        /// </summary>
        string ProcessRewardTouchGuardKey {
            get { return "ChallengeWarFieldFinalResultController.ProcessReward." + GetInstanceID(); }
        }

        string ShowRankingTouchGuardKey {
            get { return "ChallengeWarFieldFinalResultController.ShowRanking." + GetInstanceID(); }
        }

        string ShowRewardTouchGuardKey {
            get { return "ChallengeWarFieldFinalResultController.ShowReward." + GetInstanceID(); }
        }

        /// <summary>
        /// Stores the parent under which the dialogs are created and the cache lifetime in seconds
        /// that is handed to the ranking cache.
        /// </summary>
        public void Initialize(GameObject uiRootGO, int rankingCacheExpirationInSec)
        {
            this.uiRootGO = uiRootGO;
            this.rankingCacheExpirationInSec = rankingCacheExpirationInSec;
        }

        /// <summary>
        /// Returns immediately. The callback runs later, either right after a failed claim or after
        /// the reward dialog has closed. Passing null hooks clears any hooks stored by an earlier
        /// call.
        /// </summary>
        public void ProcessRewardAndShowFinalResult(Action callback, Action<GameObject> onDialogOpen = null, Action<GameObject> onDialogClosed = null)
        {
            this.onDialogOpen = onDialogOpen;
            this.onDialogClosed = onDialogClosed;

            StartCoroutine(ProcessRewardAndShowFinalResultRoutine(callback));
        }

        /// <summary>
        /// Sequence: start the indicator, claim rewards, stop on failure, save, then show ranking
        /// and then reward, each awaited through its onClosed flag.
        /// </summary>
        IEnumerator ProcessRewardAndShowFinalResultRoutine(Action callback)
        {
            // ローディングインジケータ表示
            StartCoroutine(ShowLoadingIndicatorRoutine());

            // 報酬受け取り処理
            bool processingReward = true;
            ProcessReward(() => {
                processingReward = false;
            });
            while (processingReward) {
                yield return null;
            }
            // On failure the indicator must be hidden here, because on the normal path only the
            // ranking step hides it.
            if (!rewardClaimHandler.Success) {
                HideLoadingIndicator();
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // ランキング更新分のセーブ
            if (HeapManager.IsDirtyDaoExists) {
                HeapManager.UpdateDirtyDao(false);
            }

            // ランキング結果ダイアログ表示
            bool showingRanking = true;
            // The first callback is left empty. The wait ends on onClosed, which fires when the
            // ranking view's close handler runs, or at once when there is nothing to rank.
            ShowRanking(() => {
            }, () => {
                showingRanking = false;
            });
            while (showingRanking) {
                yield return null;
            }

            // 報酬結果ダイアログ表示
            bool showingReward = true;
            // As with ranking, the wait ends on onClosed. That comes from the reward view's close
            // handler, not from Show completing.
            ShowReward(() => {
            }, () => {
                showingReward = false;
            });
            while (showingReward) {
                yield return null;
            }
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// The indicator opens only after the delay, and only if HideLoadingIndicator has not
        /// cleared the flag meanwhile. For example, with the 0.1 s default, work that ends in 0.05
        /// s never shows it.
        /// </summary>
        IEnumerator ShowLoadingIndicatorRoutine()
        {
            isWaitingLoadingIndicator = true;
            yield return new WaitForSeconds(LoadingIndicatorDisplayDelay);
            if (isWaitingLoadingIndicator) {
                // The indicator is parented to LoadingIndicatorParent when one is set; otherwise a
                // null transform is passed.
                loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog(loadingIndicatorParent != null ? loadingIndicatorParent.transform : null, false);
                loadingIndicator.gameObject.ToForefront(false);
            }
        }

        /// <summary>
        /// The flag is cleared first so a pending delayed open is cancelled. A second call finds
        /// the indicator null and does nothing more.
        /// </summary>
        void HideLoadingIndicator()
        {
            isWaitingLoadingIndicator = false;
            if (loadingIndicator != null) {
                loadingIndicator.Close();
                loadingIndicator = null;
            }
        }

        void ProcessReward(Action callback)
        {
            StartCoroutine(ProcessRewardRoutine(callback));
        }

        IEnumerator ProcessRewardRoutine(Action callback)
        {
            string touchGuardKey = ProcessRewardTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);
            long time = DateUtil.UnixTime();
            // A new handler component is added on every call. The field keeps the latest one for
            // the main routine, the reward view and OnDestroy.
            ChallengeWarFieldRewardClaimHandler rewardClaimHandler = gameObject.AddComponent<ChallengeWarFieldRewardClaimHandler>();
            this.rewardClaimHandler = rewardClaimHandler;
            // The counter is raised before Process, so a completion callback that runs
            // synchronously drops it to 0 and the wait loop is skipped.
            int waitCount = 0;
            ++waitCount;
            rewardClaimHandler.Process(time, () =>
            {
                --waitCount;
            });

            // Read right after Process returns, before waiting. If the data is null at this point,
            // schedule and mapper keep whatever values they already had.
            if (rewardClaimHandler.ChallengeWarFieldData != null) {
                schedule = new ChallengeWarFieldSchedule(rewardClaimHandler.ChallengeWarFieldData);
                sakashoRankingMapper = new ChallengeWarFieldSakashoRankingMapper(rewardClaimHandler.ChallengeWarFieldData);
            }

            while (waitCount > 0) {
                yield return null;
            }
            TouchGuardManager.Unguard(touchGuardKey);

            if (callback != null) {
                callback();
            }
        }

        void ShowRanking(Action callback, Action onClosed)
        {
            StartCoroutine(ShowRankingRoutine(callback, onClosed));
        }

        IEnumerator ShowRankingRoutine(Action callback, Action onClosed)
        {
            // Without schedule or mapper there is nothing to rank. The indicator is hidden and
            // the callback and onClosed are invoked.
            if (schedule == null || sakashoRankingMapper == null) {
                HideLoadingIndicator();
                if (callback != null) {
                    callback();
                }
                if (onClosed != null) {
                    onClosed();
                }
                yield break;
            }
            string touchGuardKey = ShowRankingTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);

            // ランキング情報受信中フラグ
            bool waitingGetFriends = false;

            // rankingWithCache 生成
            if (rankingWithCache == null) {
                rankingWithCache = gameObject.AddComponent<ChallengeWarFieldRankingWithCache>();
                rankingWithCache.Initialize(sakashoRankingMapper, rankingCacheExpirationInSec);
                // Top ranks are requested with an ignored result right after creation. The awaited
                // request comes later in this method.
                rankingWithCache.GetTopRanks((RankingRankRetriever.SakashoRankResult topRanksResult, RankingRankRetriever.SakashoRankResult ranksAroundSelfResult) => {
                });
                waitingGetFriends = true;
                rankingWithCache.GetFriends((System.Collections.Generic.List<ChallengeWarFieldFriendModel> friendModels) => {
                    waitingGetFriends = false;
                });
            }

            // The view is created once and reused. Its close handler captures the onClosed passed
            // on that first call.
            if (finalRankingView == null) {
                if (finalRankingViewPrefab == null) {
                    finalRankingViewPrefab = Resources.Load<GameObject>(finalRankingViewPrefabPath);
                }
                GameObject finalRankingViewGO = uiRootGO.AddChild(finalRankingViewPrefab);
                finalRankingView = finalRankingViewGO.GetComponent<ChallengeWarFieldFinalRankingView>();
                UserModel userModel = ModelFacade.Get<UserModel>();
                finalRankingView.Initialize(schedule, sakashoRankingMapper, rankingWithCache, userModel.Name, () =>
                {
                    // Invoked without a null check. Every call in this file passes a non-null
                    // onClosed.
                    onClosed();
                    if (onDialogClosed != null) {
                        onDialogClosed(finalRankingViewGO);
                    }
                });
            }
            finalRankingView.gameObject.ToForefront();

            // 自分の順位:取得のために必要なプロパティ
            uint playerID = (uint)SakashoLoginSetting.PlayerId;
            int? playerRank = null;

            // 自分の順位:最新ランキング受信中フラグ
            bool waitingTopRanks = true;

            // 自分の順位:最新ランキング情報取得の要求
            rankingWithCache.GetTopRanks((RankingRankRetriever.SakashoRankResult topRanksResult, RankingRankRetriever.SakashoRankResult ranksAroundSelfResult) => {
                waitingTopRanks = false;
                playerRank = FindPlayerRank(playerID, topRanksResult, ranksAroundSelfResult);
            });

            // ランキング情報の受信完了 & 自分の順位が分かるまでを待つ
            while (waitingGetFriends || waitingTopRanks) {
                yield return null;
            }

            // ランクイン表示
            uint navCommentGroup = rewardClaimHandler.ChallengeWarFieldData.NavCommentGroup;
            int? playerRankForNav = playerRank;
            ChallengeWarFieldNavCommentMasterEntry navCommentMasterEntry = Dao.GetInstance<ChallengeWarFieldNavCommentMaster>()
                .FindByGroupAndRank(navCommentGroup, playerRankForNav);

            // ランキング結果ダイアログ表示
            HideLoadingIndicator();
            if (onDialogOpen != null) {
                onDialogOpen(finalRankingView.gameObject);
            }

            // 画面Objectを1:1:1にセットし直す挙動がないのに、TweenPositionの初期位置が2:1:1で固定されてしまう問題の対策
            yield return null;

            bool showing = true;
            finalRankingView.Show(ChallengeWarFieldRankingUIMode.TopRanks, playerRankForNav, navCommentMasterEntry, () =>
            {
                showing = false;
            });
            while (showing) {
                yield return null;
            }

            // The guard is released only after Show reports completion. The dialog's own close is
            // awaited separately through onClosed.
            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }
        }

        void ShowReward(Action callback, Action onClosed)
        {
            StartCoroutine(ShowRewardRoutine(callback, onClosed));
        }

        /// <summary>
        /// Unlike the ranking step, a skip here does not touch the indicator; the ranking step has
        /// already hidden it.
        /// </summary>
        IEnumerator ShowRewardRoutine(Action callback, Action onClosed)
        {
            if (schedule == null || sakashoRankingMapper == null) {
                if (callback != null) {
                    callback();
                }
                if (onClosed != null) {
                    onClosed();
                }
                yield break;
            }
            string touchGuardKey = ShowRewardTouchGuardKey;
            TouchGuardManager.Guard(touchGuardKey);

            if (finalRewardView == null) {
                if (finalRewardViewPrefab == null) {
                    finalRewardViewPrefab = Resources.Load<GameObject>(finalRewardViewPrefabPath);
                }
                GameObject finalRewardViewGO = uiRootGO.AddChild(finalRewardViewPrefab);
                finalRewardView = finalRewardViewGO.GetComponent<ChallengeWarFieldFinalRewardView>();
                // The view reads the claim handler for the term, score reward, rank reward and
                // rank.
                finalRewardView.Initialize(rewardClaimHandler, () =>
                {
                    onClosed();
                    if (onDialogClosed != null) {
                        onDialogClosed(finalRewardViewGO);
                    }
                });
            }
            finalRewardView.gameObject.ToForefront();

            // onDialogOpen runs before Show, so the hook receives the view object before it
            // becomes visible.
            if (onDialogOpen != null) {
                onDialogOpen(finalRewardView.gameObject);
            }

            bool waiting = true;
            finalRewardView.Show(() =>
            {
                waiting = false;
            });
            while (waiting) {
                yield return null;
            }

            TouchGuardManager.Unguard(touchGuardKey);
            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Searches the top ranks first and then the around-self list when it is present.
        /// topRanksResult must not be null. Example: player 42 is not in the top list but is at
        /// rank 150 in the around-self list, so the result is 150. If the player is in neither
        /// list, the result is null.
        /// </summary>
        int? FindPlayerRank(uint playerID, RankingRankRetriever.SakashoRankResult topRanksResult, RankingRankRetriever.SakashoRankResult ranksAroundSelfResult)
        {
            int? playerRank = null;
            RankingRankRetriever.RankingPlayerData rankingPlayerData = topRanksResult.RankingPlayers.FirstOrDefault((RankingRankRetriever.RankingPlayerData rankingPlayer) => rankingPlayer.RankingRank.PlayerID == playerID);
            if (rankingPlayerData == null && ranksAroundSelfResult != null) {
                rankingPlayerData = ranksAroundSelfResult.RankingPlayers.FirstOrDefault((RankingRankRetriever.RankingPlayerData rankingPlayer) => rankingPlayer.RankingRank.PlayerID == playerID);
            }
            if (rankingPlayerData != null) {
                playerRank = rankingPlayerData.RankingRank.Rank;
            }
            return playerRank;
        }

        /// <summary>
        /// Destroys the components this controller added and both dialog objects, hides the
        /// indicator, and calls UnguardAllIfNecessary for each step's key so a step stopped by
        /// destruction does not leave its guard behind.
        /// </summary>
        void OnDestroy()
        {
            if (rewardClaimHandler != null) {
                Destroy(rewardClaimHandler);
                rewardClaimHandler = null;
            }
            if (rankingWithCache != null) {
                Destroy(rankingWithCache);
                rankingWithCache = null;
            }
            if (finalRankingView != null) {
                Destroy(finalRankingView.gameObject);
                finalRankingView = null;
            }
            if (finalRewardView != null) {
                Destroy(finalRewardView.gameObject);
                finalRewardView = null;
            }

            HideLoadingIndicator();
            TouchGuardManager.UnguardAllIfNecessary(ProcessRewardTouchGuardKey);
            TouchGuardManager.UnguardAllIfNecessary(ShowRankingTouchGuardKey);
            TouchGuardManager.UnguardAllIfNecessary(ShowRewardTouchGuardKey);
        }
    }
}
