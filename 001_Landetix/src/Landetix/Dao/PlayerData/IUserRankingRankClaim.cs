/*
 * Adds a settable claimed flag to the ranking entry's key, rank and status.
 */
namespace Landetix.Dao.PlayerData
{
    public interface IUserRankingRankClaim : IUserRankingRank
    {
        bool IsClaimed { get; set; }
    }
}
