/*
 * Turns AI action master rows into BattleAIActionModel instances by finding which kind of action
 * the row's ActionID refers to. The normal attack ID is checked first, then the active skill
 * master, then the special action master. An ID found in none of them throws. A substitute normal
 * attack is built by creating a master entry from string values in memory and running it through
 * the same path.
 */
using System.Collections.Generic;

using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Battle
{
	public class BattleAIActionBuilder
	{
        /// <summary>
        /// An ActionID equal to this skips both master lookups.
        /// </summary>
        private const uint NormalAttackID = 1;

        private BattleActiveSkillMaster battleActiveSkillMasterDao;
        private BattleSpecialActionMaster battleSpecialActionMasterDao;
        
        public BattleAIActionBuilder()
        {
            this.battleActiveSkillMasterDao = (BattleActiveSkillMaster)HeapManager.Get(typeof(BattleActiveSkillMaster).ToString());
            this.battleSpecialActionMasterDao = (BattleSpecialActionMaster)HeapManager.Get(typeof(BattleSpecialActionMaster).ToString());
        }

        public BattleAIActionModel BuildByAIActionMaster(BattleAIActionMasterEntry aiActionMaster)
        {
            uint actionID = aiActionMaster.ActionID;

            if (actionID == NormalAttackID)
            {
                return new BattleAIActionModel(aiActionMaster);
            }

            // ActiveSkillかどうか
            var battleActiveSkillMaster = (BattleActiveSkillMasterEntry)this.battleActiveSkillMasterDao.GetEntry(actionID.ToString());
            if (battleActiveSkillMaster != null)
            {
                return new BattleAIActionModel(aiActionMaster, battleActiveSkillMaster);
            }

            // SpecialActionかどうか
            var battleSpecialActionMaster = (BattleSpecialActionMasterEntry)this.battleSpecialActionMasterDao.GetEntry(actionID.ToString());
            if (battleSpecialActionMaster != null)
            {
                return new BattleAIActionModel(aiActionMaster, battleSpecialActionMaster);
            }

            // Reached when the ID is neither the normal attack nor an entry in either master.
            throw new System.Exception(string.Format("Invalid actionID: {0}.", actionID));
        }

        public BattleAIActionModel BuildSubstituteNormalAttackAction()
        {
            BattleAIActionMasterEntry entry;

            // Every condition field is "0", so BattleCharacterAI treats this action as having no
            // conditions. ActionID "1" equals NormalAttackID, so the build below returns a
            // normal-attack model.
            var entryValues = new Dictionary<string, string>();
            entryValues.Add("ID", BattleAIActionModel.SubstituteAIActionMasterID.ToString());
            entryValues.Add("BattleAIID", "1");
            entryValues.Add("ActionOrder", BattleAIActionModel.SubstituteAIActionOrder.ToString());
            entryValues.Add("ActionGroup", "1");
            entryValues.Add("CanStartWith", "1");
            entryValues.Add("ActionID", "1");
            entryValues.Add("MinTurn", "0");
            entryValues.Add("MaxLifeRatio", "0");
            entryValues.Add("MaxLivingChara", "0");
            entry = new BattleAIActionMasterEntry(entryValues);

            return this.BuildByAIActionMaster(entry);
        }
	}
}
