/*
 * Three states with explicit values: Attempt is 0 and also the default, Done is 1, Postponed is 2.
 */
namespace Landetix.Dao.PlayerData
{
    public enum AppReviewStatus
    {
        Attempt = 0,
        Done = 1,
        Postponed = 2
    }
}
