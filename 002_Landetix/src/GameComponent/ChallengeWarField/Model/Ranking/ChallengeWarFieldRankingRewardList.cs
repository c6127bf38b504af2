/*
 * Prepares the reward list for a challenge war field ranking. Initialize builds a mapper and takes
 * the reward group ID from the war field data, then passes both to the base EvaluationRewardList.
 * The base class then calls the two overrides, which read rank ranges and their rewards from
 * master data.
 */
using Landetix.GameComponent.Common.Ranking;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// 挑戦の戦場ランキング報酬リストクラス
    /// </summary>
    public class ChallengeWarFieldRankingRewardList : EvaluationRewardList<ChallengeWarFieldRankingRewardMasterEntry, ChallengeWarFieldRankingRewardSetMasterEntry>
    {
        public void Initialize(IChallengeWarFieldData rewardChallengeWarFieldMasterEntry)
        {
            var rankingMapper = new ChallengeWarFieldSakashoRankingMapper(rewardChallengeWarFieldMasterEntry);
            var rewardGroupID = rewardChallengeWarFieldMasterEntry.RankingRewardGroupID;
            this.Initialize(rankingMapper, rewardGroupID);
        }
        
        protected override List<ChallengeWarFieldRankingRewardMasterEntry> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID)
        {
            var rankingRankRangeByIDs = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldRankingRewardMaster>().FindAllByGroupID(rewardGroupID);
            // Ranges are sorted by MinEvaluation in ascending order, so minimums of 11, 1 and 101
            // become 1, 11, 101; ChallengeWarFieldRankingRewardClaimHandler reads the same ranges
            // without sorting.
            rankingRankRangeByIDs.Sort((a, b) =>
            {
                return a.MinEvaluation.CompareTo(b.MinEvaluation);
            });
            return rankingRankRangeByIDs;
        }

        protected override List<ChallengeWarFieldRankingRewardSetMasterEntry> GetEvaluationRewardDataList(ChallengeWarFieldRankingRewardMasterEntry rankingRankRangeToRewardSetMapping)
        {
            // Rewards come from the set master by the range's RewardSetID, so ranges sharing a set
            // ID get the same rewards.
            var rewardDatas = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldRankingRewardSetMaster>().FindAllBySetID(rankingRankRangeToRewardSetMapping.RewardSetID);
            return rewardDatas;
        }
    }
}
