/*
 * Four boost kinds numbered 1 to 4 as uint, so zero, the enum's default, names none of them.
 */
namespace Landetix.Dao.MasterData
{
    public enum SpecialEffectType : uint
    {
        // 補正
        AttributeStatusBoost = 1, // 特定の属性に効果的な特効。（属性ボーナス効果）
        BelongingToStatusBoost = 2, // 特定の陣営に効果的な特効。（所属勢力ボーナス効果）
        SkillGaugeBoost = 3, // 必殺技ゲージの増減に影響を与える特効。
        RecoverSkillBoost = 4, // 回復スキル量に影響を与える特効。
    }
}
