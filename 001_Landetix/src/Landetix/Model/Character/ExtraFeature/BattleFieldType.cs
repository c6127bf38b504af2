/*
 * Values lie between 6001 and 6999. Limit is 7000, just below BattledPlaceType's first value,
 * 7001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum BattleFieldType : uint
    {
        SekigaharaWest = 6001, // 決戦の地
        SekigaharaEast = 6002, // 家康の陣
        NobunagaEncirclement1st = 6003, //信長包囲網

        Limit = 7000,
    }
}
