/*
 * Ranking entry with a string key, an integer rank and a status, all three settable.
 */
namespace Landetix.Dao.PlayerData
{
    public interface IUserRankingRank
    {
        string Key{ get; set; }
        int Rank { get; set; }
        UserRankingRankStatusType Status { get; set; }
    }
 }
