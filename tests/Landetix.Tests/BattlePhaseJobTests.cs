using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The battle's main jobs: a battle run through its phases, the NPC war field's skipped battle.
    [Collection("Engine loop")]
    public class BattlePhaseJobTests
    {
        private static ArrayList One(params object[] pairs)
        {
            return new ArrayList { ModelJobTests.Row(pairs) };
        }

        private static TeldaRel.Transaction.Dao[] Masters()
        {
            var none = new ArrayList();
            return new TeldaRel.Transaction.Dao[] {
                new CharacterMaster(One("id", 100, "enhancement_type", 2, "exp_by_level_type", 2, "enhancement_level_max", 10, "attribute_id", 2, "belonging_to", 1,
                    "skill_id", 1, "super_skill_id", 1, "character_type_id", 1, "rarity", 1, "luck_max", 5, "life_p_min", 100, "enhancement_life_p_max", 100, "attack_p_min", 60, "enhancement_attack_p_max", 60, "defense_p_min", 10, "enhancement_defense_p_max", 10,
                    "battle_skill_gauge_max", 100, "resists_table", new ArrayList { 0, 0, 0, 0, 0, 0 })),
                new AttributeMaster(One("id", 2)), new ClanMaster(One("id", 1)), new BattleActiveSkillMaster(One("id", 1)),
                new CharacterTypeMaster(One("id", 1)), new BattlePassiveSkillMaster(One("id", 1, "is_invalid", true)),
                new BattleAIActionMaster(One("id", 1, "battle_aiid", 1, "action_group", 1, "action_order", 1, "action_id", 1, "can_start_with", 1, "min_turn", 0, "max_life_ratio", 0, "max_living_chara", 0)),
                new BattleSpecialActionMaster(none), new BattleLocationSkillMaster(One("id", 1, "is_invalid", true)), new LimitBreakMaster(none), new CharacterLineageMaster(none), new CharacterExtraFeatureMaster(none), new CharacterTypeEffectMaster(none) };
        }

        private static CharacterData Chara(byte slot)
        {
            var master = BattleCharaBuilder.GetCharaMaster(100);
            CharacterModel c = new CharacterBuilder().BuildByCharacterMaster(master);
            return new CharacterData(slot, c.CharacterID, c.Name, c.AttributeID, c.Rarity, 1, c.EnhancementLevelMax, -1, -1, c.BelongingTo, c.JobID,
                c.GetLifeOfLevel(1), c.GetLifeOfLevel(1), c.GetLifeOfLevel(1), c.GetAtkOfLevel(1), c.GetDefenseOfLevel(1), c.GetWisdomOfLevel(1), 1,
                0, c.BattleSkillGaugeMax, new List<CharacterReservedLoot>(), c.TraitModel, c.ResistanceModel, 0, c.CharacterTypeID, -1, null);
        }

        [Fact]
        public void TheAutoBattleFightsTurnsUntilOneSideIsBeatenAndKeepsTheResult()
        {
            using (new ModelJobTests.Heap(Masters()))
            {
                var user = new BattleInitParam.UnitData(1, 1, new List<CharacterData> { Chara(1) }, 1, null, false);
                var enemy = new BattleInitParam.UnitData(2, 1, new List<CharacterData> { Chara(1) }, 1, null, true);
                var param = BattleInitParam.Build("NPCWarField.BattleInitParam", user, enemy, 1, new BattleInitParam.BGParam(1, 1, 1), 7);
                var auto = new SummarizedAutoBattle(param);
                auto.Execute();
                Assert.NotNull(auto.Result);
            }
        }
    }
}
