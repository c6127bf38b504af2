/*
 * Two-state flag: Unsend is 0 and the default, Send is 1.
 */
namespace Landetix.Dao.PlayerData
{
    public enum SendStatusType
    {
        Unsend = 0,
        Send = 1,
    }
}
