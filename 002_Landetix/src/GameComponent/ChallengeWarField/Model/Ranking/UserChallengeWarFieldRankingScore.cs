/*
 * Supplies the player's stored Challenge War Field ranking score record to the shared ranking
 * score base class.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Ranking;

namespace Landetix.GameComponent.ChallengeWarField.Model.Ranking
{
    /// <summary>
    /// ユーザのチャレンジウォーフィールドランキングスコアクラスです
    /// </summary>
    public class UserChallengeWarFieldRankingScore : UserRankingScoreBase
    {
        public UserChallengeWarFieldRankingScore(string rankingKey,
                                RankingModeType mode = default(RankingModeType),
                                long? openedAt = null)
            : base(rankingKey, mode, openedAt)
        {
        }
        /// <summary>
        /// Looks up the fixed key "1", not the ranking key passed to the constructor; when that
        /// entry is missing, a new one is inserted only if createIfNotExists is true, and otherwise
        /// null is returned.
        /// </summary>
        protected override IUserRankingScoreDataEntry FindOrCreateEntry(bool createIfNotExists = true)
        {
            UserChallengeWarFieldRankingScoreData data = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldRankingScoreData>();
            UserChallengeWarFieldRankingScoreDataEntry
                entry = (UserChallengeWarFieldRankingScoreDataEntry)(object)data.GetEntry("1");
            if (entry == null && createIfNotExists)
            {
                entry = new UserChallengeWarFieldRankingScoreDataEntry();
                data.InsertEntry(entry);
            }
            return entry;
        }
    }
}
