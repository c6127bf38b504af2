/*
 * Fits the generic ranking reward claim flow to challenge war fields. Process turns one war field
 * record into a ranking mapper, a reward schedule and a reward group ID, then passes them to the
 * base Process together with the claim time. The overrides give the base class the user's ranking
 * result by key, the rank ranges of a reward group, and the rewards of each range's reward set,
 * all read from DAO instances.
 */
using Landetix.GameComponent.Common.Ranking;
using Landetix.Model.Ranking;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using TeldaRel.Transaction;
using System;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// ランキング報酬受取処理の管理クラス
    /// </summary>
    public class ChallengeWarFieldRankingRewardClaimHandler : RankingRewardClaimHandler<ChallengeWarFieldRankingResultUpdater, IEvaluationRangeToRewardSetMappingData, ChallengeWarFieldRankingRewardSetMasterEntry>
    {
        /// <summary>
        /// Process the specified rewardChallengeWarFieldData and callback.
        /// </summary>
        /// <param name="rewardChallengeWarFieldData">Reward challenge war field data.</param>
        /// <param name="time">報酬受け取り時間</param>
        /// <param name="callback">メソッド完了時に呼ばれるコールバック.</param>
        public void Process(IChallengeWarFieldData rewardChallengeWarFieldData, long time, Action callback)
        {
            var rankingMapper = new ChallengeWarFieldSakashoRankingMapper(rewardChallengeWarFieldData);
            // RewardOpenedAt and RewardClosedAt are multiplied by 1000 before the schedule is
            // built, so a stored value of 1700 reaches RewardSchedule as 1700000.
            var rankingSchedule = new RewardSchedule(rewardChallengeWarFieldData.RewardOpenedAt * 1000, rewardChallengeWarFieldData.RewardClosedAt * 1000);
            var rewardGroupID = rewardChallengeWarFieldData.RankingRewardGroupID;
            // The time and callback are passed unchanged; the base Process decides when callback
            // runs.
            this.Process(rankingMapper, rankingSchedule, rewardGroupID, time, callback);
        }
        
        protected override IUserRankingRankClaim GetUserRanking(string key)
        {
            return TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingResultData>().FindByKey(key);
        }

        protected override List<IEvaluationRangeToRewardSetMappingData> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID)
        {
            var rankingRankRangeByIDs = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldRankingRewardMaster>().FindAllByGroupID( rewardGroupID );
            // Each master entry is cast with as to the mapping interface, so an entry that does
            // not implement it becomes null in the returned list.
            return rankingRankRangeByIDs.ConvertAll<IEvaluationRangeToRewardSetMappingData>(entry => entry as IEvaluationRangeToRewardSetMappingData);
        }

        protected override List<ChallengeWarFieldRankingRewardSetMasterEntry> GetEvaluationRewardDataList(IEvaluationRangeToRewardSetMappingData rankingRankRangeToRewardSetMapping)
        {
            var rewardDatas = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldRankingRewardSetMaster>().FindAllBySetID(rankingRankRangeToRewardSetMapping.RewardSetID);
            return rewardDatas;
        }
    }
}
