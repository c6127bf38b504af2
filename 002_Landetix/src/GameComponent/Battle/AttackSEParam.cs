/*
 * Holds serializable sound effect settings for attacks and hits. Each class wraps a SkillSEParam
 * and gives a Clone that copies field by field, cloning the nested settings too. AttackSEParam
 * adds when the skill SE plays and a delay, and HitSEParam adds switches for the normal hit and
 * damage-taken sounds.
 */
using UnityEngine;
using TeldaRel.DeAL;
using System;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    [System.Serializable]
    public class AttackSEParam
    {
        public enum PlayTimming
        {
            OnBegin,
            OnSet,
            OnShoot
        }

        public bool IsEnableNormalAttackSE;
        public SkillSEParam skillSEParam = new SkillSEParam();
        public PlayTimming skillSEPlayTimming;
        public float skillSEPlayDelayTime;

        /// <summary>
        /// Deep-copies the nested SkillSEParam so that edits to the clone don't change the
        /// template.
        /// </summary>
        public AttackSEParam Clone()
        {
            // skillSEParam must not be null here, because Clone is called on it directly.
            return new AttackSEParam()
            {
                IsEnableNormalAttackSE = this.IsEnableNormalAttackSE,
                skillSEParam = skillSEParam.Clone(),
                skillSEPlayTimming = this.skillSEPlayTimming,
                skillSEPlayDelayTime = this.skillSEPlayDelayTime
            };
        }
    }

    [System.Serializable]
    public class HitSEParam
    {
        /// <summary>
        /// Both normal sounds are on by default, while isUseThisSE in the nested SkillSEParam
        /// starts false.
        /// </summary>
        public bool IsEnableNormalHitSE = true;
        /// <summary>Whether the normal damage-taken SE plays (nothing reads it yet).</summary>
        public bool IsEnableNormalDamageTakeSE = true;
        public SkillSEParam skillSEParam = new SkillSEParam();

        public HitSEParam Clone()
        {
            return new HitSEParam()
            {
                IsEnableNormalHitSE = this.IsEnableNormalHitSE,
                IsEnableNormalDamageTakeSE = this.IsEnableNormalDamageTakeSE,
                skillSEParam = skillSEParam.Clone()
            };
        }
    }

    [System.Serializable]
    public class SkillSEParam
    {
        /// <summary>
        /// Chooses which source of SE is used; Clone copies seName and bankName whichever type is
        /// chosen.
        /// </summary>
        public enum Type
        {
            UseSEName,
            UseAttribute,
        }

        public bool isUseThisSE;
        /// <summary>
        /// -1 is the default for maxPlayTimes.
        /// </summary>
        public int maxPlayTimes = -1;
        public Type seType;
        public string seName;
        public string bankName;

        /// <summary>
        /// Every field is a value or a string, so a field-by-field copy leaves nothing shared with
        /// the source.
        /// </summary>
        public SkillSEParam Clone()
        {
            return new SkillSEParam()
            {
                isUseThisSE = this.isUseThisSE,
                seType = this.seType,
                seName = this.seName,
                bankName = this.bankName,
                maxPlayTimes = this.maxPlayTimes
            };
        }
    }

}
