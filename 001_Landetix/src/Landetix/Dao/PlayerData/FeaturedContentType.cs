/*
 * Gacha is 0 and Event is 1 by implicit numbering, so reordering the members changes their stored
 * values.
 */
namespace Landetix.Dao.PlayerData
{
    public enum FeaturedContentType : uint
    {
        Gacha,
        Event,
    }
}
