/*
 * Reads a fixed list of battle active-skill parameters and reports which abnormal states those
 * skills can inflict. Both properties recompute on every access. AbnormalStateIDs filters the
 * list, and AbnormalStateModels builds one master-data model per ID through
 * AbnormalStateModelBuilder.
 */
using System.Collections.Generic;

using Landetix.Model.Battle;

namespace Landetix.Model.Character.Trait
{
    public class ActiveSkillInfoRetriever
    {
        private List<BattleActiveSkillParam> activeSkills;

        public ActiveSkillInfoRetriever(List<BattleActiveSkillParam> activeSkills)
        {
            this.activeSkills = activeSkills;
        }

        public List<AbnormalStateID> AbnormalStateIDs
        {
            get
            {
                List<AbnormalStateID> activeSkillAttacks = new List<AbnormalStateID>();

                foreach (BattleActiveSkillParam activeSkill in activeSkills)
                {
                    // A skill counts only if its work type is Add and its add probability is above
                    // zero.
                    if (activeSkill._AbnormalStateWorkType == BattleActiveSkillParam.AbnormalStateWorkType.Add
                        && activeSkill.AddAbnormalStateProb > 0)
                    {
                        // Duplicates are dropped, so two skills that inflict the same state yield
                        // that ID once, in first-seen order.
                        if (!activeSkillAttacks.Contains(activeSkill.AbnormalStateID))
                        {
                            activeSkillAttacks.Add(activeSkill.AbnormalStateID);
                        }
                    }
                }

                return activeSkillAttacks;
            }
        }

        public List<AbnormalStateModel> AbnormalStateModels
        {
            get
            {
                List<AbnormalStateModel> abnormalStateModels = new List<AbnormalStateModel>();

                foreach (AbnormalStateID abnormalStateID in AbnormalStateIDs)
                {
                    abnormalStateModels.Add(AbnormalStateModelBuilder.BuildByAbnormalStateID(abnormalStateID));
                }

                return abnormalStateModels;
            }
        }
    }
}
