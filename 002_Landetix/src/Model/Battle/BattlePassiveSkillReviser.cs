/*
 * Wraps one passive-skill trait model and answers battle queries about it, such as its name,
 * summary, stat coefficients, whether it applies to a character and its log message. When the
 * wrapped model is null or reports itself invalid, the getters fall back to fixed defaults instead
 * of reading the model.
 */
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
    public class BattlePassiveSkillReviser
    {
        TraitPassiveSkill passiveSkillModel;

        public BattlePassiveSkillReviser(TraitPassiveSkill passiveSkillModel)
        {
            this.passiveSkillModel = passiveSkillModel;
        }

        public bool IsValid()
        {
            // Checks for null before reading IsValid, so a reviser built with a null model is
            // simply invalid.
            return (this.passiveSkillModel != null && passiveSkillModel.IsValid);
        }

        public string GetName()
        {
            if (!this.IsValid()) { return string.Empty; }
            return this.passiveSkillModel.Name;
        }

        public string GetSummary()
        {
            if (!this.IsValid()) { return string.Empty; }
            return this.passiveSkillModel.Summary;
        }

        public bool IsAvailable(IBattleChara chara)
        {
            if (!this.IsValid()) { return false; }
            bool ret = false;
            // A skill applies only to characters whose GetBelongingTo equals the skill's
            // TargetBelongingTo.
            if (chara.GetBelongingTo() == this.passiveSkillModel.TargetBelongingTo)
            {
                ret = true;
            }
            return ret;
        }

        public int AtkCoeff()
        {
            // With no valid skill this returns 100; otherwise AtkUp is cast to int, so any
            // fractional part is dropped.
            if (!this.IsValid()) { return 100; }
            return (int)passiveSkillModel.AtkUp;
        }

        public int DefCoeff()
        {
            if (!this.IsValid()) { return 100; }
            return (int)passiveSkillModel.DefUp;
        }

        public int WisCoeff()
        {
            if (!this.IsValid()) { return 100; }
            return (int)passiveSkillModel.WisUp;
        }

        public string GetBattleMessage(string userCharaName)
        {
            return TraitLogParameter.GetPlaceHolderReplacedMessage(userCharaName, this.passiveSkillModel);
        }
    }
}
