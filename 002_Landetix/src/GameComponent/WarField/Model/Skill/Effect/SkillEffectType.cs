/*
 * Maps skill type numbers from master data to skill effect classes, in both directions. The
 * forward table is fixed; the reverse table is built from it on the first call to GetSkillType and
 * reused after that.
 */
using System.Collections.Generic;
using System;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    /// <summary>
    /// 世界樹から読み込んだスキルタイプとクラスを紐付ける
    /// </summary>
    public class SkillEffectType
    {
        private static Dictionary<uint, Type> typeBySkillType = new Dictionary<uint, Type>()
        {
            {2, typeof(RecoverUnitLifeEffect)}, /*回復系*/
            {4, typeof(ForceFirstAttackEffect)}, /*戦闘先手系*/
            {5, typeof(AddUnitExtraMoveCountEffect)}, /*無限移動系*/
            {7, typeof(StickOpponentUnitEffect)}, /*行動不能系*/
        };

        private static Dictionary<Type, uint> skillTypeByType;

        /// <summary>
        /// 型の取得
        /// </summary>
        /// <param name="skillType">スキルタイプ</param>
        /// <returns>スキルの型</returns>
        public static Type GetType(uint skillType)
        {
            // 該当するスキルタイプが見つからなかったら
            if (!typeBySkillType.ContainsKey(skillType))
            {
                // An unknown skill type yields null rather than throwing.
                return null;
            }
            Type effectType = typeBySkillType[skillType];
            return effectType;
        }

        /// <summary>
        /// スキルタイプの取得
        /// </summary>
        /// <param name="type">スキルタイプに紐付いたクラス</param>
        /// <returns>スキルタイプ</returns>
        public static uint GetSkillType(Type type)
        {
            // Built once by inverting the forward table; each class appears there only once, so no
            // entry is overwritten.
            if (skillTypeByType == null)
            {
                skillTypeByType = new Dictionary<Type, uint>();
                foreach (KeyValuePair<uint, Type> pair in typeBySkillType)
                {
                    skillTypeByType[pair.Value] = pair.Key;
                }
            }
            if (!skillTypeByType.ContainsKey(type))
            {
                // 0 signals an unmapped class, since 0 is not a key of the forward table.
                return 0;
            }
            uint skillType = skillTypeByType[type];
            return skillType;
        }
    }
}
