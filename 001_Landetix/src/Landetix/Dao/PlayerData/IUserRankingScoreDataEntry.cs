/*
 * Scores kept as doubles under string keys, which can be read, written and removed.
 */
namespace Landetix.Dao.PlayerData
{
    public interface IUserRankingScoreDataEntry
    {
        double GetScore(string key);
        void SetScore(string key, double value);
        void RemoveScore(string key);
    }
}
