/*
 * Read-only string key paired with a settable claimed flag.
 */
namespace Landetix.Dao.PlayerData
{
    public interface IUserScoreClaim
    {
        string Key { get; }
        bool IsClaimed { get; set; }
    }
}
