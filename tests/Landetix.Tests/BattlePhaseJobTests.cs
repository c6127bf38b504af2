using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The battle scene's content that the phases reach (a scene of the engine stand-in: each field a blank placeholder).
    public class BattlePhaseJobTestsRoot : MonoBehaviour
    {
        [SerializeField] private BattleGameInfo gameInfo;
        [SerializeField] private BattleEventHandler eventHandler;
        [SerializeField] private BattleCutScene cutScene;
        [SerializeField] private BattleHUD hud;
    }

    // The battle's main jobs: the auto battle of a skipped battle, a battle's end of turn through its phases.
    [Collection("Engine loop")]
    public class BattlePhaseJobTests
    {
        private static ArrayList One(params object[] pairs)
        {
            return new ArrayList { ModelJobTests.Row(pairs) };
        }

        // Character 100: a lancer with six resists of 0 and a skill that hits; AI 1 only attacks; the location skills hold only the invalid one.
        private static ModelJobTests.Heap Masters()
        {
            var none = new ArrayList();
            return new ModelJobTests.Heap(
                new CharacterMaster(One("id", 100, "enhancement_type", 2, "exp_by_level_type", 2, "enhancement_level_max", 10, "attribute_id", 2, "belonging_to", 1,
                    "skill_id", 1, "super_skill_id", 1, "character_type_id", 1, "rarity", 1, "luck_max", 5, "life_p_min", 100, "enhancement_life_p_max", 100,
                    "attack_p_min", 60, "enhancement_attack_p_max", 60, "defense_p_min", 10, "enhancement_defense_p_max", 10, "battle_skill_gauge_max", 100,
                    "resists_table", new ArrayList { 0, 0, 0, 0, 0, 0 })),
                new AttributeMaster(One("id", 2)), new ClanMaster(One("id", 1)), new BattleActiveSkillMaster(One("id", 1, "damage_type", 1, "damage_coeff", 100, "target_type", 1)),
                new CharacterTypeMaster(One("id", 1)), new BattlePassiveSkillMaster(One("id", 1, "is_invalid", true)),
                new BattleAIActionMaster(One("id", 1, "battle_aiid", 1, "action_group", 1, "action_order", 1, "action_id", 1, "can_start_with", 1, "min_turn", 0, "max_life_ratio", 0, "max_living_chara", 0)),
                new BattleSpecialActionMaster(none), new BattleLocationSkillMaster(One("id", 1, "is_invalid", true)),
                new LimitBreakMaster(none), new CharacterLineageMaster(none), new CharacterExtraFeatureMaster(none), new CharacterTypeEffectMaster(none));
        }

        // A unit of one character 100 at level 1, with the given life (and as much at most) and AI.
        private static BattleInitParam.UnitData Unit(uint side, uint life, uint battleAIID)
        {
            CharacterModel c = new CharacterBuilder().BuildByCharacterMaster(BattleCharaBuilder.GetCharaMaster(100));
            var chara = new CharacterData(1, c.CharacterID, c.Name, c.AttributeID, c.Rarity, 1, c.EnhancementLevelMax, -1, -1, c.BelongingTo, c.JobID,
                life, life, life, c.GetAtkOfLevel(1), c.GetDefenseOfLevel(1), c.GetWisdomOfLevel(1), battleAIID,
                0, c.BattleSkillGaugeMax, new List<CharacterReservedLoot>(), c.TraitModel, c.ResistanceModel, 0, c.CharacterTypeID, -1, null);
            return new BattleInitParam.UnitData(side, 1, new List<CharacterData> { chara }, 1, null, side == 2);
        }

        [Fact]
        public void TheAutoBattleOfASkippedBattleFightsWaveAfterWaveUntilOneSideIsBeatenAndKeepsTheResult()
        {
            using (Masters())
            {
                // As the NPC war field's battle: the user's unit against three enemy units, one after another.
                var waves = new List<BattleInitParam.ThreeContinuousBattleUnit>();
                for (uint index = 1; index <= 3; index++) waves.Add(new BattleInitParam.ThreeContinuousBattleUnit(index, Unit(2, 20, 1)));
                var autoBattle = new SummarizedAutoBattle(BattleInitParam.BuildForThreeContinuousBattle("NPCWarField.BattleInitParam", Unit(1, 2000, 0), waves, new BattleInitParam.BGParam(1, 1, 1), 7, null, null));
                autoBattle.Execute();

                // The user's character beats the three units one after another and is still alive.
                Assert.Equal((uint)Side.A.GetIndex(), autoBattle.Result.GetWonSide());
                Assert.Equal(3, autoBattle.Result.defendingUnitIndex);
                Assert.True(autoBattle.Result.AttackingUnitCharacters[0].CurrentLife > 0);
                Assert.Equal(0u, autoBattle.Result.DefendingUnitCharacters[0].CurrentLife);
            }
        }

        // The battle scene (its content as blank placeholders) with its state machine and the phases on its root object,
        // and one turn of the battle fought as the phases fight it: the enemy's and the user's orders, the fight, the end of the turn.
        private static BattleSceneStateMachine BattleSceneAfterOneTurn(BattleInitParam param)
        {
            Application.LoadLevel("BattlePhaseJobTests");
            PlayerLoop.Step();
            var scene = Object.FindObjectOfType<BattlePhaseJobTestsRoot>().gameObject;
            BattleGameInfo.Instance.Init(param);
            var machine = scene.AddComponent<BattleSceneStateMachine>();
            foreach (var phase in new[] { typeof(BattlePhaseInit), typeof(BattlePhaseOpening), typeof(BattlePhasePreDeployUnit), typeof(BattlePhaseCheckHelper),
                typeof(BattlePhaseDeployUnit), typeof(BattlePhaseFight), typeof(BattlePhasePostFight), typeof(BattlePhaseTrait), typeof(BattlePhaseCheckNextUnit),
                typeof(BattlePhaseShowResult), typeof(BattlePhaseShowResultCutscene), typeof(BattlePhaseFinish) })
                scene.AddComponent(phase);
            machine.Initialize();
            Assert.Equal("init", machine.CurrentState.StateName);

            IBattleOperator battle = BattleGameInfo.Instance.battle.Operator;
            battle.InitializeOneTurn();
            battle.UpdateSelectEnemyCharaOrder();
            battle.SpecifyUserCharaSelect(Side.A, new List<BattleUserPlayer.CharaSelect> { new BattleUserPlayer.CharaSelect(BattleGameInfo.Instance.battle.GetUnitIF(Side.A).GetCharasIF()[0], false, 0) });
            battle.ProcessOneTurn();
            battle.FinalizeOneTurn();
            return machine;
        }

        [Fact]
        public void AfterTheTurnThatBeatsTheEnemyTheBattleGoesOnToItsResultAndFinishesWithItInTheHeap()
        {
            PlayerLoop.Reset();
            using (Masters())
            {
                var param = BattleInitParam.Build("NPCWarField.BattleInitParam", Unit(1, 100, 0), Unit(2, 1, 1), 1, new BattleInitParam.BGParam(1, 1, 1), 7);
                param.ResultKey = "BattlePhaseJobTests.BattleResult";
                // A scene with no root of its own, so nothing but the test takes the result.
                param.TransSceneOnBattleFinished = Scenes.OpeningMovie;
                var machine = BattleSceneAfterOneTurn(param);

                // Post-fight hands over to the end of the turn.
                machine.Goto("phase_trait");
                var visited = new List<string>();
                for (int i = 0; i < 200 && machine.CurrentState.StateName != "finish"; i++)
                {
                    PlayerLoop.Step();
                    if (visited.Count == 0 || visited[visited.Count - 1] != machine.CurrentState.StateName) visited.Add(machine.CurrentState.StateName);
                }

                Assert.Equal(new[] { "result", "finish" }, visited);
                var result = (BattleResult)HeapManager.Get(param.ResultKey);
                Assert.Equal((uint)Side.A.GetIndex(), result.GetWonSide());
                HeapManager.Remove(param.ResultKey);
                // The finish phase leaves for the scene it was given, which takes the battle scene away.
                for (int i = 0; i < 20; i++) PlayerLoop.Step();
                Assert.Equal("OpeningMovie", Application.loadedLevelName);
            }
        }

        [Fact]
        public void AfterATurnThatBeatsNobodyTheBattleGoesOnThroughTheNextWaveCheckToTheNextTurn()
        {
            PlayerLoop.Reset();
            using (Masters())
            {
                var machine = BattleSceneAfterOneTurn(BattleInitParam.Build("NPCWarField.BattleInitParam", Unit(1, 100000, 0), Unit(2, 100000, 1), 1, new BattleInitParam.BGParam(1, 1, 1), 7));

                machine.Goto("phase_trait");
                PlayerLoop.Step();

                // No next enemy unit to bring in: the next turn begins.
                Assert.Equal("next_unit", machine.PreviousState.StateName);
                Assert.Equal("pre_deploy", machine.CurrentState.StateName);
                PlayerLoop.Reset();
            }
        }
    }
}
