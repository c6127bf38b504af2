/*
 * Holds a character's normal and super skill parameter sets for battle and reports which one is
 * current. A flag set through SetSuperSkill makes that choice. Both parameter objects are built in
 * the constructor, so both master lookups run there, and any exception they throw surfaces at
 * construction. GetSkillType classifies the current skill from its parameters in a fixed priority
 * order.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
    /// <summary>
    /// 戦闘中で使用される、キャラのスキル情報
    /// </summary>
    public class BattleActiveSkillModel : IBattleActiveSkillModel
    {
        // スキルとスーパースキルを使い分ける、キャラのスキル発動時のHPの割合
        public const float SkillOrSuperSkillHpRateThresthold = 0.2f;

        private BattleActiveSkillParam normalSkillParam;
        private BattleActiveSkillParam superSkillParam;

        /// <summary>
        /// Defaults to false, so CurrentSkillParam returns the normal skill until
        /// SetSuperSkill(true) is called.
        /// </summary>
        private bool isSuperSkill = false;

        /// <summary>
        /// 戦闘で使用するスキルデータを設定する
        /// </summary>
        /// <param name="normalActiveSkillID"></param>
        /// <param name="superActiveSkillID"></param>
        public BattleActiveSkillModel(int normalActiveSkillID, int superActiveSkillID)
        {
            normalSkillParam = new BattleActiveSkillParam(normalActiveSkillID);
            superSkillParam = new BattleActiveSkillParam(superActiveSkillID);
        }

        /// <summary>
        /// ノーマルスキルのパラメータ取得
        /// </summary>
        public BattleActiveSkillParam NormalSkillParam
        {
            get
            {
                return normalSkillParam;
            }
        }

        /// <summary>
        /// スーパースキルのパラメータ取得
        /// </summary>
        public BattleActiveSkillParam SuperSkillParam
        {
            get
            {
                return superSkillParam;
            }
        }

        /// <summary>
        /// 現在のスキルに対してのパラメータ取得
        /// </summary>
        public BattleActiveSkillParam CurrentSkillParam
        {
            get
            {
                if(IsSuperSkill() == true)
                {
                    return superSkillParam;
                }
                
                return normalSkillParam;
            }
        }

        public void SetSuperSkill(bool isSuperSkill)
        {
            this.isSuperSkill = isSuperSkill;
        }

        public bool IsSuperSkill()
        {
            return isSuperSkill;
        }

        /// <summary>
        /// The checks run in priority order and the first hit wins: abnormal-state add or cure,
        /// then damage or HP-recovery type, then buff, then skill gauge recovery. For example, a
        /// skill that both adds an abnormal state and deals physical damage is reported as
        /// AbnormalAdd.
        /// </summary>
        public SkillType GetSkillType()
        {
            switch(CurrentSkillParam._AbnormalStateWorkType)
            {
                case BattleActiveSkillParam.AbnormalStateWorkType.Add:
                    return SkillType.AbnormalAdd;
                case BattleActiveSkillParam.AbnormalStateWorkType.Cure:
                    return SkillType.AbnormalCure;
            }

            switch(CurrentSkillParam._DamageType)
            {
                case DamageType.PhysicalDamage:
                    return SkillType.PhysicalDamage;
                case DamageType.WisDamage:
                    return SkillType.WisDamage;
                case DamageType.ReoverHp:
                    return SkillType.RecoverHp;
            }

            // ダメージアップ/軽減
            if(CurrentSkillParam.BufContinueTurn > 0)
            {
                // A buff needs a positive duration and also a positive give or take damage
                // coefficient. A duration with both coefficients at zero falls through to the
                // gauge check.
                if(CurrentSkillParam.BufGiveDamageCoeff > 0
                    || CurrentSkillParam.BufTakeDamageCoeff > 0)
                {
                    return SkillType.Buff;
                }
            }

            if(CurrentSkillParam.RecoverSkillGaugeRate > 0)
            {
                return SkillType.RecoverSkillGauge;
            }

            // Reached when no check matches, for example a skill with no abnormal work, no listed
            // damage type, no buff and a gauge rate of zero.
            return SkillType.INVALID;
        }
    }
}
