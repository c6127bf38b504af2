/*
 * Adapts the shared score reward claim base class to Challenge War Field data. Process turns a
 * field entry into a ranking mapper, a reward window and a reward group ID, and hands them with
 * the time to the base Process. The overrides supply what the base needs: reward tiers for a
 * group, reward items for a tier's set, the player's stored score for the ranking, and the record
 * that marks whether the score reward has been claimed.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Ranking;
using Landetix.Dao.PlayerData;
using System;
using Landetix.GameComponent.Common.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// チャレンジウォーフィールドスコア報酬受け取り処理担当クラス
    /// </summary>
    public class ChallengeWarFieldScoreRewardClaimHandler : ScoreRewardClaimHandler<ChallengeWarFieldScoreRewardMasterEntry, ChallengeWarFieldScoreRewardSetMasterEntry>
    {
        /// <summary>
        /// 報酬受け取り処理取得要求
        /// </summary>
        /// <param name="rewardChallengeWarFieldData">受取処理対象のチャレンジウォーフィールド設定</param>
        /// <param name="time">報酬受け取りの基準とする時刻(UnixTime*1000形式)</param>
        /// <param name="callback">報酬受け取り処理完了時のコールバック</param>
        public void Process(IChallengeWarFieldData    rewardChallengeWarFieldData,
                                            long      time,
                                            Action    callback)
        {            
            //スコア報酬
            ChallengeWarFieldSakashoRankingMapper
                sakashoRankingMapper = new ChallengeWarFieldSakashoRankingMapper(rewardChallengeWarFieldData);
            // Reward window converted from seconds to thousandths, e.g. 100 and 200 become 100000
            // and 200000, to match the time argument.
            RewardSchedule rewardSchedule = new RewardSchedule(rewardChallengeWarFieldData.RewardOpenedAt * 1000L,
                                                               rewardChallengeWarFieldData.RewardClosedAt * 1000L);
            uint rewardGroupID = rewardChallengeWarFieldData.ScoreRewardGroupID;
            Process(sakashoRankingMapper,
                    rewardSchedule,
                    rewardGroupID,
                    time,
                    callback);
             
        }

        /// <summary>
        /// Tiers are returned in master order; unlike ChallengeWarFieldScoreRewardList, this does
        /// not sort them.
        /// </summary>
        protected override List<ChallengeWarFieldScoreRewardMasterEntry> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID)
        {
            return TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldScoreRewardMaster>()
                .FindAllByGroupID(rewardGroupID);
        }

        protected override List<ChallengeWarFieldScoreRewardSetMasterEntry> GetEvaluationRewardDataList(ChallengeWarFieldScoreRewardMasterEntry rankingRankRangeToRewardSetMapping)
        {
            return TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldScoreRewardSetMaster>()
                .FindAllBySetID(rankingRankRangeToRewardSetMapping.RewardSetID);
        }

        protected override int GetUserScore(ISakashoRankingMapper rankingMapper)
        {
            UserChallengeWarFieldRankingScore rankingScore = new UserChallengeWarFieldRankingScore(rankingMapper.RankingKey,
                                                                                                   rankingMapper.Mode,
                                                                                                   rankingMapper.OpenedAt);
            // The stored double is truncated toward zero by the cast, e.g. 1234.9 becomes 1234.
            return (int)rankingScore.GetDouble();
        }

        /// <summary>
        /// ユーザの獲得済みスコア情報を取得する
        /// </summary>
        /// <param name="rankingMapper">ランキング設定とさかしょランキングの対応情報</param>
        /// <returns>ユーザの獲得済みスコア情報</returns>
        protected override IUserScoreClaim GetUserScoreClaim(ISakashoRankingMapper rankingMapper)
        {
            //ユーザの獲得済みスコア情報を取得する
            string key = rankingMapper.RankingKey; //スコア報酬の取得状態を格納するオブジェクトのキーはランキングのキーを指定する
            // The claim record is keyed by the ranking key, which is the field ID in text form
            // when the mapper comes from a field entry.
            UserChallengeWarFieldRankingScoreClaimData userRankingScoreClaimData = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingScoreClaimData>();
            UserChallengeWarFieldRankingScoreClaimDataEntry userRankingScoreClaimDataEntry = userRankingScoreClaimData.FindByKey(key);

            //ユーザデータ内に取得するべきデータが存在するか
            if (userRankingScoreClaimDataEntry == null)
            {
                //取得するべきデータが作られていないなら新規データを作成する
                userRankingScoreClaimDataEntry = new UserChallengeWarFieldRankingScoreClaimDataEntry();
                userRankingScoreClaimDataEntry.Key = key;
                userRankingScoreClaimDataEntry.IsClaimed = false; //まだ受け取られていないことにしておきます
                // A missing record is created unclaimed and inserted right away, so the next
                // lookup for the same key finds this entry instead of making another.
                userRankingScoreClaimData.InsertEntry(userRankingScoreClaimDataEntry);
            }
            return userRankingScoreClaimDataEntry;
        }

    }
}
