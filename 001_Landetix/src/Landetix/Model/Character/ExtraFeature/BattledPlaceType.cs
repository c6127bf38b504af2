namespace Landetix.Model.Character.ExtraFeature
{
    /// <summary>
    /// IDs use the 7000 band, starting with Tohoku at 7001, and Limit is 8000.
    /// </summary>
    public enum BattledPlaceType : uint
    {
        Tohoku = 7001, // 東北
        Hokuriku = 7002, // 北陸
        Kanto = 7003, // 関東
        Tokai = 7004, // 東海
        Chubu = 7005, // 中部
        Kinki = 7006, // 近畿
        Chugoku = 7007, // 中国
        Shikoku = 7008, // 四国
        Kyushu = 7009, // 九州

        Limit = 8000,
    }
}
