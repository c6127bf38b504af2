using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Ranking
{
    /// <summary>
    /// The player's score in an event's ranking (PvP, NPC war field, trophies), kept in UserRankingScoreData.
    /// </summary>
    public class UserRankingScore : UserRankingScoreBase
    {
        public UserRankingScore(string rankingKey, RankingModeType mode = default(RankingModeType), long? openedAt = null)
            : base(rankingKey, mode, openedAt)
        {
        }

        public float Get()
        {
            return (float)GetDouble();
        }

        protected override IUserRankingScoreDataEntry FindOrCreateEntry(bool createIfNotExists = true)
        {
            UserRankingScoreData data = TeldaRel.Transaction.Dao.GetInstance<UserRankingScoreData>();
            UserRankingScoreDataEntry entry = data.GetFirstEntry<UserRankingScoreDataEntry>();
            if (entry == null && createIfNotExists)
            {
                entry = new UserRankingScoreDataEntry();
                data.InsertEntry(entry);
            }
            return entry;
        }
    }
}
