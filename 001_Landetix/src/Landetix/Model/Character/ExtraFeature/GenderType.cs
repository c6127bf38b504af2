/*
 * Gender IDs run from 1001 to 1004, and Limit 2000 comes just before CharacterKillerType's 2001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum GenderType : uint
    {
        Male = 1001, // 男性
        Female = 1002, // 女性
        Neutral = 1003, // 中性
        Unknown = 1004, // 不明

        Limit = 2000,
    }
}
