/*
 * Collects the abnormal states an enemy's active skills can inflict, starting from the enemy's
 * battle AI ID. The static builder scans the AI action list for active-skill actions and keeps
 * each one's normal skill parameters. The model filters those parameters again on every property
 * read. It can also turn the resulting IDs into AbnormalStateModel instances from master data.
 */
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Model.Battle;

namespace Landetix.Model.Character.Trait
{
    public class EnemyBattleActiveSkillModel
    {
        private List<BattleActiveSkillParam> activeSkills;

        public EnemyBattleActiveSkillModel(List<BattleActiveSkillParam> activeSkills)
        {
            this.activeSkills = activeSkills;
        }

        public List<AbnormalStateID> AbnomalStateAttacks
        {
            get
            {
                List<AbnormalStateID> activeSkillAttacks = new List<AbnormalStateID>();

                foreach(BattleActiveSkillParam activeSkill in activeSkills)
                {
                    // A skill counts when its work type is Add and its add probability is above
                    // zero.
                    if(activeSkill._AbnormalStateWorkType == BattleActiveSkillParam.AbnormalStateWorkType.Add
                        && activeSkill.AddAbnormalStateProb > 0)
                    {
                        // No duplicate check is made here. A state inflicted by two skills appears
                        // twice, and AbnormalStateAttacksByModel builds a model for each
                        // occurrence.
                        activeSkillAttacks.Add(activeSkill.AbnormalStateID);
                    }
                }

                return activeSkillAttacks;
            }
        }

        public List<AbnormalStateModel> AbnormalStateAttacksByModel
        {
            get
            {
                List<AbnormalStateModel> abnormalStateModels = new List<AbnormalStateModel>();

                foreach(AbnormalStateID abnomalState in AbnomalStateAttacks)
                {
                    abnormalStateModels.Add(AbnormalStateModelBuilder.BuildByAbnormalStateID(abnomalState));
                }

                return abnormalStateModels;
            }
        }
    }

    public static class EnemyBattleActiveSkillModelBuilder
    {
        /// <summary>
        /// The argument is the battle AI ID itself.
        /// </summary>
        public static  EnemyBattleActiveSkillModel BuildByEnemeyMaster(uint battleAIID)
        {
            List<BattleActiveSkillParam> activeSkills = GetActiveSkills(battleAIID);           

            return new EnemyBattleActiveSkillModel(activeSkills);
        }

        private static List<BattleActiveSkillParam> GetActiveSkills(uint battleAIID)
        {
            List<BattleAIActionModel> aiActions = new BattleCharacterAIBuilder().BuildAIActionModelList(battleAIID);
            List<BattleActiveSkillParam> activeSkillparams = new List<BattleActiveSkillParam>();

            foreach (var action in aiActions)
            {
                if (action.AIActionType == BattleAIActionType.ActiveSkill)
                {
                    activeSkillparams.Add(action.ActiveSkill.NormalSkillParam);
                }
            }

            return activeSkillparams;
        }
    }
}
