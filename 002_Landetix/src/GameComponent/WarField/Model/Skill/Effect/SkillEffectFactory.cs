/*
 * Creates skill effect objects by reflection. The skill's Type selects an effect class through
 * SkillEffectType, and that class's public constructor taking (uint, ISkill, IPlayer, IWarField)
 * is invoked. Each factory is bound to one war field, which every effect it creates receives.
 */
using System.Reflection;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    /// <summary>
    /// スキルシステムのファクトリクラス
    /// </summary>
    public class SkillEffectFactory
    {
        private IWarField warField;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="warField"></param>
        public SkillEffectFactory(IWarField warField)
        {
            this.warField = warField;
        }

        /// <summary>
        /// 指定したスキルのスキル効果を生成する
        /// </summary>
        /// <param name="skillEffectID">スキル効果ID</param>
        /// <param name="skill">スキル情報</param>
        /// <param name="player">ユーザーカスタムスキルの場合は発動したプレイヤー、デフォルトスキルの場合は所持プレイヤー</param>
        /// <returns></returns>
        public ISkillEffect CreateEffect(uint skillEffectID, ISkill skill, IPlayer player)
        {
            // Skill.Type must be a key in SkillEffectType's table; otherwise effectType is null
            // and the next call throws.
            System.Type effectType = SkillEffectType.GetType(skill.Type);
            // Every mapped effect class needs a public constructor with exactly these parameter
            // types in this order; GetConstructor returns null otherwise.
            ConstructorInfo constructorInfo = effectType.GetConstructor(new System.Type[]
            {
                typeof(uint),
                typeof(ISkill),
                typeof(IPlayer),
                typeof(IWarField)
            });
            ISkillEffect skillEffect = (ISkillEffect)constructorInfo.Invoke(new object[]
            {
                skillEffectID,
                skill,
                player,
                warField
            });

            return skillEffect;
        }
    }
}
