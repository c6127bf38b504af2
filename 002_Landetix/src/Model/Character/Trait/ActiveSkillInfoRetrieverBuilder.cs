/*
 * Builds ActiveSkillInfoRetriever instances from either a player character or an enemy master
 * entry. For a character, its normal and super battle skills are loaded as one
 * BattleActiveSkillModel, and whichever of their parameters exist and are valid are kept, normal
 * first. For an enemy, the AI action list for the entry's battle AI ID is scanned. The normal
 * skill parameters of its active-skill actions are collected in list order.
 */
using System.Collections.Generic;

using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Battle;

namespace Landetix.Model.Character.Trait
{
    using BattleActiveSkillModel = Landetix.Model.Battle.BattleActiveSkillModel;

    public class ActiveSkillInfoRetrieverBuilder
    {
        public ActiveSkillInfoRetrieverBuilder()
        {
        }

        public ActiveSkillInfoRetriever BuildByCharacterID(uint characterID)
        {
            var characterModel = new CharacterBuilder().BuildByCharacterID(characterID);

            // A missing skill is passed on as ID 0. The null and IsValid checks below then decide
            // whether each parameter is kept.
            uint battleActiveSkillID = characterModel.BattleActiveSkill != null ? characterModel.BattleActiveSkill.ID : 0;
            uint battleSuperSkillID = characterModel.BattleSuperSkill != null ? characterModel.BattleSuperSkill.ID : 0;

            BattleActiveSkillModel battleActiveSkillModel = new BattleActiveSkillModel((int)battleActiveSkillID, (int)battleSuperSkillID);
            List<BattleActiveSkillParam> activeSkill = new List<BattleActiveSkillParam>();

            if (battleActiveSkillModel.NormalSkillParam != null && battleActiveSkillModel.NormalSkillParam.IsValid)
            {
                activeSkill.Add(battleActiveSkillModel.NormalSkillParam);
            }

            if (battleActiveSkillModel.SuperSkillParam != null && battleActiveSkillModel.SuperSkillParam.IsValid)
            {
                activeSkill.Add(battleActiveSkillModel.SuperSkillParam);
            }

            return new ActiveSkillInfoRetriever(activeSkill);
        }

        public ActiveSkillInfoRetriever BuildByEnemeyMaster(WarFieldEnemyMasterEntry enemyMaster)
        {
            return BuildByBattleAIID(enemyMaster.BattleAIID);
        }
        
        private ActiveSkillInfoRetriever BuildByBattleAIID(uint battleAIID)
        {
            List<BattleAIActionModel> aiActions = new BattleCharacterAIBuilder().BuildAIActionModelList(battleAIID);
            List<BattleActiveSkillParam> activeSkillparams = new List<BattleActiveSkillParam>();

            foreach (var action in aiActions)
            {
                // Only active-skill AI actions contribute, and from each only its normal skill
                // parameter is taken.
                if (action.AIActionType == BattleAIActionType.ActiveSkill)
                {
                    activeSkillparams.Add(action.ActiveSkill.NormalSkillParam);
                }
            }

            return new ActiveSkillInfoRetriever(activeSkillparams);
        }
    }
}
