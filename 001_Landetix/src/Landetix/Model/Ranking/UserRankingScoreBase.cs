using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Ranking
{
    /// <summary>
    /// The player's score in one ranking, kept in the player data under the ranking's key, so
    /// that the friends' player data shows it too. Mode and OpenedAt name the server's ranking.
    /// </summary>
    public abstract class UserRankingScoreBase
    {
        protected UserRankingScoreBase(string rankingKey, RankingModeType mode = default(RankingModeType), long? openedAt = null)
        {
            RankingKey = rankingKey;
            Mode = mode;
            OpenedAt = openedAt;
        }

        public string RankingKey { get; private set; }

        public RankingModeType Mode { get; private set; }

        public long? OpenedAt { get; private set; }

        /// <summary> The player data entry that holds the scores; null when none is kept and none is to be made. </summary>
        protected abstract IUserRankingScoreDataEntry FindOrCreateEntry(bool createIfNotExists = true);

        /// <summary> The player's score; 0 while none is recorded. </summary>
        public double GetDouble()
        {
            return GetDouble(FindOrCreateEntry(false));
        }

        /// <summary> The score that an entry (the player's or a friend's) holds for this ranking. </summary>
        public double GetDouble(IUserRankingScoreDataEntry entry)
        {
            return entry == null ? 0d : AdjustRawScore(entry.GetScore(RankingKey));
        }

        /// <summary> A score as the server ranks it, on the scale of the player's score: the server keeps the score as sent. </summary>
        public double AdjustRawScore(double rawScore)
        {
            return rawScore;
        }

        public void Update(double score)
        {
            FindOrCreateEntry(true).SetScore(RankingKey, score);
        }
    }
}
