/*
 * Holds one AI action row together with the resolved skill or special action it refers to. The
 * constructor that is called fixes the action type. The ActiveSkill and SpecialAction getters
 * throw unless that type matches and the matching model was set, so callers should check
 * AIActionType before reading either one. The remaining properties forward straight to the master
 * row.
 */
using Landetix.Dao.MasterData;
using System;

namespace Landetix.Model.Battle
{
	public class BattleAIActionModel
	{
        /// <summary>
        /// Identify the substitute row that BattleAIActionBuilder creates in memory, not a row read
        /// from a master.
        /// </summary>
        public const uint SubstituteAIActionMasterID = 9999;
        public const uint SubstituteAIActionOrder = 99;

        private BattleAIActionType aiActionType;

        private BattleAIActionMasterEntry aiActionMaster;
        private BattleActiveSkillModel battleActiveSkillModel;
        private BattleSpecialActionModel battleSpecialActionModel;

        /// <summary>
        /// Normal attack: neither skill model nor special action model is set.
        /// </summary>
        public BattleAIActionModel(BattleAIActionMasterEntry aiActionMaster)
        {
            this.aiActionType = BattleAIActionType.NormalAttack;

            this.aiActionMaster = aiActionMaster;
        }

        public BattleAIActionModel(BattleAIActionMasterEntry aiActionMaster, BattleActiveSkillMasterEntry battleActiveSkillMaster)
        {
            this.aiActionType = BattleAIActionType.ActiveSkill;

            this.aiActionMaster = aiActionMaster;
            // Only the master ID is used from the skill row here.
            this.battleActiveSkillModel = new BattleActiveSkillModel((int)(battleActiveSkillMaster.ID), 0);
        }

        public BattleAIActionModel(BattleAIActionMasterEntry aiActionMaster, BattleSpecialActionMasterEntry battleSpecialActionMaster)
        {
            this.aiActionType = BattleAIActionType.SpecialAction;

            this.aiActionMaster = aiActionMaster;

            BattleSpecialActionBuilder battleSpecialActionBuilder = new BattleSpecialActionBuilder();
            // The special action model is built at construction time, so a bad master row fails
            // here rather than at use.
            this.battleSpecialActionModel = battleSpecialActionBuilder.BuildByMaster(battleSpecialActionMaster);
        }

        public BattleAIActionType AIActionType { get { return this.aiActionType; } }

        public uint ID { get { return this.aiActionMaster.ID; } }
        public uint BattleAIID { get { return this.aiActionMaster.BattleAIID; } }
        public uint ActionOrder { get { return this.aiActionMaster.ActionOrder; } }
        public uint ActionGroup { get { return this.aiActionMaster.ActionGroup; } }
        public bool CanStartWith { get { return this.aiActionMaster.CanStartWith; } }
        public uint ActionID { get { return this.aiActionMaster.ActionID; } }
        public uint MinTurn { get { return this.aiActionMaster.MinTurn; } }
        public uint MaxLifeRatio { get { return this.aiActionMaster.MaxLifeRatio; } }
        public uint MaxLivingChara { get { return this.aiActionMaster.MaxLivingChara; } }

        public BattleActiveSkillModel ActiveSkill
        {
            get
            {
                // The type check comes first, so asking a normal attack for its skill throws and
                // never returns null.
                if (this.aiActionType != BattleAIActionType.ActiveSkill)
                {
                    throw new Exception(string.Format("Cannot get ActiveSkill. This action's type is {0}.", this.aiActionType));
                }

                if (this.battleActiveSkillModel == null)
                {
                    throw new Exception(string.Format("battleActiveSkillModel is null."));
                }

                return this.battleActiveSkillModel;
            }
        }

        public BattleSpecialActionModel SpecialAction
        {
            get
            {
                if (this.aiActionType != BattleAIActionType.SpecialAction)
                {
                    throw new Exception(string.Format("Cannot get SpecialAction. This action's type is {0}.", this.aiActionType));
                }

                if (this.battleSpecialActionModel == null)
                {
                    throw new Exception(string.Format("battleSpecialActionModel is null."));
                }

                return this.battleSpecialActionModel;
            }
        }
    }
}
