/*
 * Claims the ranking reward and then the score reward for one Challenge War Field entry, running
 * both steps in a coroutine on this object. Process(time) first picks the entry whose reward
 * window contains the time. ProcessRoutine then adds a ranking claim component, polls each frame
 * until its completion callback records a state, and goes on to the score claim only for Success
 * or OutOfRange. The two claim components are stored in fields only after both steps finish, and
 * the Rank, Score and gift properties read from those fields, so they report 0 or null until a run
 * has completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;
using Landetix.GameComponent.Common.Ranking;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// チャレンジウォーフィールドの報酬受け取り処理クラス
    /// </summary>
    /// <description>
    /// チャレンジウォーフィールドの報酬受け取り処理を行うクラスです．
    /// 指定されたチャレンジウォーフィールド設定から，ランキング報酬と，スコア報酬を受け取る処理を行います．
    /// </description>
    public class ChallengeWarFieldRewardClaimHandler : GameBehaviour
    {
        /// <summary>
        /// ランキング報酬の受け取り処理担当のクラス
        /// </summary>
        private ChallengeWarFieldRankingRewardClaimHandler rankingRewardClaimHandler = null;

        /// <summary>
        /// スコア報酬の受け取り処理担当のクラス
        /// </summary>
        private ChallengeWarFieldScoreRewardClaimHandler scoreRewardClaimHandler = null;

        /// <summary>
        /// 受け取ったランキング報酬の順位を取得する
        /// </summary>
        /// <returns>受け取ったランキング報酬の順位(受け取っていない場合は0)</returns>
        public int Rank
        {
            get
            {
                // Reads the stored handler, which is set only when both claims finished; a run
                // that stops after the ranking step leaves the fields as they were.
                return (rankingRewardClaimHandler == null) ? 0 : rankingRewardClaimHandler.UserRank;
            }
        }

        /// <summary>
        /// 受け取ったスコア報酬のスコアを取得する
        /// </summary>
        /// <returns>受け取ったスコア報酬のスコア(受け取っていない場合は0)</returns>
        public int Score
        {
            get
            {
                return (scoreRewardClaimHandler == null) ? 0 : scoreRewardClaimHandler.UserScore;
            }
        }

        /// <summary>
        /// 受け取ったランキング報酬の獲得報酬一覧を取得する
        /// </summary>
        public List<AbstractGiftModel> RankingRewardGifts
        {
            get
            {
                // Gives null, not an empty list, when no run has completed.
                return (rankingRewardClaimHandler == null) ? null : rankingRewardClaimHandler.GiftList;
            }
        }

        /// <summary>
        /// 受け取ったスコア報酬の獲得報酬一覧を取得する
        /// </summary>
        public List<AbstractGiftModel> ScoreRewardGifts
        {
            get
            {
                return (scoreRewardClaimHandler == null) ? null : scoreRewardClaimHandler.GiftList;
            }
        }

        /// <summary>
        /// 報酬付与対象となっているチャレンジウォーフィールド設定
        /// 未設定の場合はnullが返される
        /// </summary>
        public IChallengeWarFieldData ChallengeWarFieldData
        {
            get;
            private set;
        }

        /// <summary>
        /// 報酬受け取り処理に成功しているか否か
        /// </summary>
        public bool Success
        {
            get;
            private set;
        }

        /// <summary>
        /// 報酬受け取り処理取得要求
        /// </summary>
        /// <param name="time">報酬受け取りの基準とする時刻(UnixTime*1000形式)</param>
        /// <param name="callback">報酬受け取り処理完了時のコールバック</param>
        public void Process(long time, Action callback)
        {
            // May yield null when no entry's reward window covers the time; ProcessRoutine then
            // only invokes the callback.
            IChallengeWarFieldData challengeWarFieldMasterEntry = FindRewardChallengeWarFieldData(time);
            Process(challengeWarFieldMasterEntry, time, callback);
        }

        /// <summary>
        /// 報酬受け取り処理取得要求
        /// </summary>
        /// <param name="challengeWarFieldMasterEntry">報酬受取処理対象のチャレンジウォーフィールド設定</param>
        /// <param name="time">報酬受け取りの基準とする時刻</param>
        /// <param name="callback">報酬受け取り処理完了時のコールバック</param>
        public void Process(IChallengeWarFieldData challengeWarFieldMasterEntry,
                                              long  time,
                                         Action     callback)
        {
            // StartCoroutine runs the routine up to its first yield right away, so with null data
            // the callback fires before this method returns; otherwise it fires on a later frame.
            StartCoroutine(ProcessRoutine(challengeWarFieldMasterEntry, time, callback));
        }

        /// <summary>
        /// 報酬受け取り処理実処理
        /// </summary>
        /// <param name="challengeWarFieldData">報酬受取処理対象のチャレンジウォーフィールド設定</param>
        /// <param name="time">報酬受け取りの基準とする時刻</param>
        /// <param name="callback">報酬受け取り処理完了時のコールバック</param>
        public IEnumerator ProcessRoutine(IChallengeWarFieldData challengeWarFieldData,
                                                              long          time,
                                                              Action        callback)
        {
            // Both values are reset at the start of every run, so Success reads false while a run
            // is in progress or after it stops early.
            Success = false;
            ChallengeWarFieldData = challengeWarFieldData;

            if (challengeWarFieldData == null)
            {
                //対象データがないので何もせず終了
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            //ランキング報酬
            ChallengeWarFieldRankingRewardClaimHandler rankingRewardClaimHandler = gameObject.AddComponent<ChallengeWarFieldRankingRewardClaimHandler>();
            // Null means the ranking claim has not finished; the completion lambda fills it with
            // the handler's CurrentState.
            RankingRewardClaimHandler<ChallengeWarFieldRankingResultUpdater, IEvaluationRangeToRewardSetMappingData, ChallengeWarFieldRankingRewardSetMasterEntry>.State? rankingRewardClaimState;
            rankingRewardClaimState = null;

            rankingRewardClaimHandler.Process(challengeWarFieldData,
                                              time,
                                              () => {
                                                  rankingRewardClaimState = rankingRewardClaimHandler.CurrentState;
                                              });
            // Polls once per frame; the coroutine does not go on until the callback has set the
            // state.
            while (rankingRewardClaimState == null)
            {
                yield return null;
            }

            bool shouldProcessScoreReward = false;
            // Only Success and OutOfRange lead on to the score reward; every other state ends the
            // run with Success still false.
            switch (rankingRewardClaimState.Value)
            {
            case RankingRewardClaimHandler<ChallengeWarFieldRankingResultUpdater, IEvaluationRangeToRewardSetMappingData, ChallengeWarFieldRankingRewardSetMasterEntry>.State.Success:
            case RankingRewardClaimHandler<ChallengeWarFieldRankingResultUpdater, IEvaluationRangeToRewardSetMappingData, ChallengeWarFieldRankingRewardSetMasterEntry>.State.OutOfRange:
                shouldProcessScoreReward = true;
                break;
            }
            // The new ranking handler is destroyed and not stored, so the fields and the
            // properties keep whatever an earlier completed run left.
            if (!shouldProcessScoreReward)
            {
                //スコア報酬の取得は不要なので何もせず終了
                Destroy(rankingRewardClaimHandler);

                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            //スコア報酬
            ChallengeWarFieldScoreRewardClaimHandler scoreRewardClaimHandler = gameObject.AddComponent<ChallengeWarFieldScoreRewardClaimHandler>();
            // Same completion pattern as the ranking step: null until the score handler's callback
            // records its state.
            ScoreRewardClaimHandler<ChallengeWarFieldScoreRewardMasterEntry, ChallengeWarFieldScoreRewardSetMasterEntry>.State? scoreRewardClaimState;
            scoreRewardClaimState = null;

            scoreRewardClaimHandler.Process(challengeWarFieldData,
                                            time,
                                            () => {
                                                scoreRewardClaimState = scoreRewardClaimHandler.CurrentState;
                                            });
            // The score state is only awaited, not inspected, so any final state leads to Success
            // being set.
            while (scoreRewardClaimState == null)
            {
                yield return null;
            }

            //処理内容の反映
            Success = true;
            // The handlers are kept alive here because the Rank, Score and gift properties read
            // their results later.
            this.rankingRewardClaimHandler = rankingRewardClaimHandler;
            this.scoreRewardClaimHandler = scoreRewardClaimHandler;
            
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// 報酬受け取り処理対象のチャレンジウォーフィールド設定を検索する
        /// </summary>
        /// <param name="time">報酬受け取りの基準とする時刻(UnixTime*1000形式)</param>
        /// <returns>見つかった場合は対象のチャレンジウォーフィールド設定，見つからなかった場合はnull</returns>
        private IChallengeWarFieldData FindRewardChallengeWarFieldData(long time)
        {
            // Converts thousandths to seconds with integer division, e.g. 12345678 gives 12345, to
            // match RewardOpenedAt and RewardClosedAt.
            long timeInSec = time / 1000L;

            ChallengeWarFieldMaster master = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>();
            // Both ends of the window are inclusive; if several entries match, the one
            // GetFirstMatchedEntry returns first is used.
            ChallengeWarFieldMasterEntry rewardChallengeWarFieldEntry = master.GetFirstMatchedEntry<ChallengeWarFieldMasterEntry>(entry => entry.RewardOpenedAt <= timeInSec &&
                                                                                                                                            timeInSec <= entry.RewardClosedAt);
            return rewardChallengeWarFieldEntry;
        }

        /// <summary>
        /// Destroys the claim components stored by the last completed run.
        /// </summary>
        private void OnDestroy()
        {
            if (rankingRewardClaimHandler != null)
            {
                Destroy(rankingRewardClaimHandler);
            }
            rankingRewardClaimHandler = null;

            if (scoreRewardClaimHandler != null)
            {
                Destroy(scoreRewardClaimHandler);
            }
            scoreRewardClaimHandler = null;
        }
    }
}
