/*
 * Gives the base RankingResultUpdater its storage for challenge war field ranking results. Both
 * the lookup by key and the insert go through the UserChallengeWarFieldRankingResultData DAO
 * instance.
 */
using Landetix.GameComponent.Common.Ranking;
using Landetix.Dao.PlayerData;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// 挑戦戦場ランキングの更新用クラス
    /// </summary>
    public class ChallengeWarFieldRankingResultUpdater : RankingResultUpdater<UserChallengeWarFieldRankingResultDataEntry>
    {
        /// <summary>
        /// Finds the user ranking result.
        /// </summary>
        /// <returns>ユーザー情報.</returns>
        /// <param name="key">キー.</param>
        protected override UserChallengeWarFieldRankingResultDataEntry FindUserRankingResult(string key)
        {
            var userChallengeWarFieldRankingResultData = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingResultData>();
            // Takes the first entry whose Key equals key; any later matches are ignored.
            var userChallengeWarFieldRankingResultDataEntry = userChallengeWarFieldRankingResultData.GetFirstMatchedEntry<UserChallengeWarFieldRankingResultDataEntry>(userRankingResultDataEntry =>
            {
                return userRankingResultDataEntry.Key == key;
            });
            return userChallengeWarFieldRankingResultDataEntry;
        }

        /// <summary>
        /// Inserts the user ranking result.
        /// </summary>
        /// <param name="entry">内容.</param>
        protected override void InsertUserRankingResult(UserChallengeWarFieldRankingResultDataEntry entry)
        {
            // Adds the entry to the same DAO instance that FindUserRankingResult searches, so a
            // later lookup by the same key can find it.
            TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingResultData>().InsertEntry(entry);
        }
    }
}
