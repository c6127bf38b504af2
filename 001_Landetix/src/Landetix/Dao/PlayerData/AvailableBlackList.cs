/*
 * Two-state switch with Disable as 0, the default, and Enable as 1.
 */
namespace Landetix.Dao.PlayerData
{
    public enum AvailableBlackList
    {
        Disable = 0,
        Enable = 1,
    }
}
