/*
 * Computes the extra stat a character gains above its normal enhancement level cap when a
 * limit-break master entry raises the level ceiling. The constructor fixes two levels, the normal
 * cap and the limit-break cap. It collapses them to the same value when the curve or master entry
 * is missing or the master does not raise the cap, and that equality turns IsEnabled off. Each
 * per-stat getter returns 0 at or below the normal cap. Above it, the getter evaluates the curve
 * between the enhancement maximum and the limit-break maximum, then subtracts the enhancement
 * maximum so that only the extra is returned.
 */
using System;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Model.Curve;
using UnityEngine;

namespace Landetix.Model.Character
{
    public class CharacterLimitBreakModel
    {
        readonly LimitBreakMasterEntry limitBreakMaster;
        readonly CharacterMasterEntry characterMaster;

        readonly uint limitBreakMaxLevel;
        readonly uint maxLevel;

        readonly CurveBase curve;

        public CharacterLimitBreakModel(LimitBreakMasterEntry limitBreakMaster, CurveBase curve, CharacterMasterEntry characterMaster)
        {
            this.limitBreakMaster = limitBreakMaster;
            this.characterMaster = characterMaster;
            uint characterMaxLv = characterMaster.EnhancementLevelMax;
            this.curve = curve;

            // If masters are broken.
            if (curve == null || limitBreakMaster == null || characterMaxLv >= limitBreakMaster.LimitBreakMaxLevel)
            {
                // Example: a character cap of 50 with a master cap of 50 or 40, or with no master,
                // leaves both levels at 50. LevelAfterLimitBreak is then 0 and no stat bonus is
                // ever computed.
                this.maxLevel = this.limitBreakMaxLevel = characterMaxLv;
            }
            else
            {
                // Example: a character cap of 50 and a master cap of 70 give maxLevel 50,
                // limitBreakMaxLevel 70 and 20 levels after limit break.
                this.maxLevel = characterMaxLv;
                this.limitBreakMaxLevel = limitBreakMaster.LimitBreakMaxLevel;
            }
        }

        public bool IsEnabled
        {
            // True only when the constructor's else branch ran. That branch also guarantees that
            // curve and limitBreakMaster are non-null for the stat getters below.
            get { return limitBreakMaster != null && limitBreakMaxLevel > maxLevel; }
        }

        public uint ExpByLimitBreakLevelMax
        {
            // Returns 0 when there is no limit-break master; the same holds for the minimum below.
            get { return limitBreakMaster != null ? limitBreakMaster.ExpByLimitBreakLevelMax : 0; }
        }

        public uint ExpByLimitBreakLevelMin
        {
            get { return limitBreakMaster != null ? limitBreakMaster.ExpByLimitBreakLevelMin : 0; }
        }

        /// <summary>
        /// LimitBreakMaxLevel - Maximum level of limit break
        /// </summary>
        public uint LimitBreakMaxLevel
        {
            get { return limitBreakMaxLevel; }
        }

        public uint LevelAfterLimitBreak
        {
            get { return LimitBreakMaxLevel - maxLevel; }
        }

        public uint GetAtkOfLevel(uint level)
        {
            // Levels up to the normal cap are covered entirely by the base enhancement curve in
            // CharacterModel, so no bonus is added there.
            if (!IsEnabled || level <= maxLevel) return 0;
            return GetParameterOfLevel(level, characterMaster.EnhancementAttackPMax, limitBreakMaster.LimitBreakAttackPMax);
        }

        public uint GetDefenseOfLevel(uint level)
        {
            if (!IsEnabled || level <= maxLevel) return 0;
            return GetParameterOfLevel(level, characterMaster.EnhancementDefensePMax, limitBreakMaster.LimitBreakDefensePMax);
        }

        public uint GetWisdomOfLevel(uint level)
        {
            if (!IsEnabled || level <= maxLevel) return 0;
            return GetParameterOfLevel(level, characterMaster.EnhancementWisdomPMax, limitBreakMaster.LimitBreakWisdomPMax);
        }

        public uint GetLifeOfLevel(uint level)
        {
            if (!IsEnabled || level <= maxLevel) return 0;
            return GetParameterOfLevel(level, characterMaster.EnhancementLifePMax, limitBreakMaster.LimitBreakLifePMax);
        }

        private uint GetParameterOfLevel(uint level, uint minParam, uint maxParam)
        {
            // An inverted stat range in master data throws instead of producing a negative span.
            if (minParam > maxParam) { throw new Exception(string.Format("Min {0} > Max {1}", minParam, maxParam)); }
            // Example with a cap of 50 raised to 70: level 60 evaluates the curve with
            // EnhancementAttackPMax to LimitBreakAttackPMax as the value range and 50 to 70 as the
            // level range. The float result is truncated to uint.
            uint result = (uint)curve.GetValue(minParam, maxParam, maxLevel, limitBreakMaxLevel, level);
            // Subtracting minParam leaves only the gain above the enhancement maximum, which
            // CharacterModel adds to its base value. A result below minParam is clamped to 0
            // rather than wrapping in unsigned arithmetic.
            return result < minParam ? 0 : result - minParam;
        }
    }
}
