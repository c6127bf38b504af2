/*
 * Three era IDs from 5001 to 5003. Limit 6000 comes just before BattleFieldType's first value,
 * 6001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum EraType : uint
    {
        InitialTerm = 5001, // 初期〜永禄11年
        MediumTerm = 5002, // 元亀1年〜天正5年
        LateTerm = 5003, // 天正6年〜
        
        Limit = 6000,
    }
}
