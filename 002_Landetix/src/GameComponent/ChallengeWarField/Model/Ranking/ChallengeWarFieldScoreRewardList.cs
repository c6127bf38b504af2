/*
 * Builds the list of score reward tiers and their reward items for one Challenge War Field entry,
 * using the entry's score reward group and a mapper built from the entry.
 */
using System;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// スコアレンジ報酬リスト情報
    /// </summary>
    public class ChallengeWarFieldScoreRewardList : EvaluationRewardList<ChallengeWarFieldScoreRewardMasterEntry, ChallengeWarFieldScoreRewardSetMasterEntry>
    {
        /// <summary>
        /// チャレンジウォーフィールド設定情報エントリからスコア報酬リスト情報を初期化する
        /// </summary>
        /// <param name="rewardChallengeWarFieldMasterEntry">初期化元となるチャレンジウォーフィールド設定情報エントリ</param>
        public void Initialize(IChallengeWarFieldData rewardChallengeWarFieldMasterEntry)
        {
            ChallengeWarFieldSakashoRankingMapper
                sakashoRankingMapper = new ChallengeWarFieldSakashoRankingMapper(rewardChallengeWarFieldMasterEntry);
            uint rewardGroupID = rewardChallengeWarFieldMasterEntry.ScoreRewardGroupID;
            Initialize(sakashoRankingMapper, rewardGroupID);
        }

        protected override List<ChallengeWarFieldScoreRewardMasterEntry> GetEvaluationRangeToRewardSetMappingDataList(uint rewardGroupID)
        {
            List<ChallengeWarFieldScoreRewardMasterEntry> scoreRewardMasterEntryList = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldScoreRewardMaster>()
                .FindAllByGroupID(rewardGroupID);
            // Sorts tiers by MinEvaluation from highest to lowest because b is compared with a,
            // e.g. 100, 1000, 500 become 1000, 500, 100.
            scoreRewardMasterEntryList.Sort((a, b) => b.MinEvaluation.CompareTo(a.MinEvaluation));
            return scoreRewardMasterEntryList;
        }

        protected override List<ChallengeWarFieldScoreRewardSetMasterEntry> GetEvaluationRewardDataList(ChallengeWarFieldScoreRewardMasterEntry rankingRankRangeToRewardSetMapping)
        {
            // Reward items for one tier are looked up by its RewardSetID.
            return TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldScoreRewardSetMaster>()
                .FindAllBySetID(rankingRankRangeToRewardSetMapping.RewardSetID);
        }
    }
}
