using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.WarField.Loot;
using TeldaRel;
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

    // The battle's main jobs: the auto battle of a skipped battle, the NPC war field's skipped battle, a battle's end of turn through its phases.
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

        // NPC war field 9 of scenario 1: the user's unit 1 (character 100) in area 1, with the enemy's units 1 to 3 (enemy 1, character 100 at 20 life) there too;
        // the user skips battles. The session's battle has begun, with a helper of character 100.
        private static ModelJobTests.Heap NpcWarField()
        {
            var none = new ArrayList();
            var enemies = new ArrayList();
            for (int unit = 1; unit <= 3; unit++)
                enemies.Add(ModelJobTests.Row("id", unit, "war_field_id", 9, "side", 2, "unit_id", unit, "war_field_area_id", 1, "enemy_map", ModelJobTests.Row("1", ModelJobTests.Row("id", 1, "lv", 1))));
            var session = new UserNPCWarFieldSessionData(One("id", 1, "war_field_id", 9, "battle_deck_id", 1, "expired_at", long.MaxValue));
            var begun = session.Entries<UserNPCWarFieldSessionDataEntry>()[0];
            begun.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.BATTLE;
            begun.HelperInfoMap = new Dictionary<string, object> { { "OwnerPlayerID", 2 }, { "IsOwnerFriend", false }, { "OwnerName", "B" }, { "Rank", 1 }, { "LastPlayTime", 0 },
                { "CharacterID", 100 }, { "CharacterExp", 0 }, { "CharacterLuck", 0 }, { "CurrentLife", 100 }, { "CurrentSkillGauge", 0 } };
            return new ModelJobTests.Heap(ModelJobTests.Player(), ModelJobTests.Ranks(), ModelJobTests.StaminaInterval(100000), session,
                new WarFieldMaster(One("id", 9, "scenario_id", 1, "user_unit_max", 5, "units", One("unit_id", 1, "area_id", 1))),
                new NPCWarFieldMaster(One("id", 1, "war_field_id", 9, "scenario_id", 1, "range", 1)), new ScenarioMaster(One("id", 1)),
                new WarFieldAreaMaster(new ArrayList { ModelJobTests.Row("id", 1, "war_field_id", 9, "area_type", 1, "route_node_id", 1), ModelJobTests.Row("id", 2, "war_field_id", 9, "area_type", 2, "route_node_id", 2) }),
                new WarFieldRouteNodeMaster(new ArrayList { ModelJobTests.Row("id", 1, "war_field_id", 9, "column", 1, "row", 1), ModelJobTests.Row("id", 2, "war_field_id", 9, "column", 1, "row", 3) }),
                new WarFieldRouteEdgeMaster(One("id", 1, "war_field_id", 9, "start_node_id", 1, "end_node_id", 2)), new WarFieldEnemyUnitMaster(enemies),
                new WarFieldEnemyMaster(One("id", 1, "character_id", 100, "attribute_id", 2, "belonging_to", 1, "job_id", 1, "battle_aiid", 1, "life_base", 20, "life_max", 20,
                    "atk_base", 10, "atk_max", 10, "def_base", 10, "def_max", 10, "lv_max", 10, "rarity", 1, "character_type_id", 1, "resists_table", new ArrayList { 0, 0, 0, 0, 0, 0 })),
                new UserNPCWarFieldData(One("id", 1, "scenario_id", 1, "war_field_id", 9, "is_skip_battle", true)),
                new UserDeckCharacterData(One("id", 1, "deck_id", 1, "unit_id", 1, "slot_id", 1, "user_character_id", 1)), new UserCharacterData(One("id", 1, "character_id", 100)),
                new UserDeckData(none), new CharacterParameterRankMaster(One("id", 1, "lower_threshold", 0)),
                new WarFieldEventMaster(none), new UserWarFieldEventPreLotData(none), new UserWarFieldEventTriggerLotData(none), new UserWarFieldData(none), new WarFieldSkillMaster(none),
                new WarFieldCutSceneShotMaster(none), new WarFieldBattleLotteryMaster(none), new ScenarioScheduleMaster(none), new UserCityData(none), new UserFacilityData(none),
                new NPCWarFieldAreaRewardMaster(none), new EventNPCWarFieldMaster(One("id", 1, "event_id", 1, "scenario_id", 1)),
                new EventScheduleMaster(One("id", 1, "event_id", 1, "schemes", none, "closed_at", long.MaxValue / 2, "expired_at", long.MaxValue / 2, "is_enabled", true)));
        }

        [Fact]
        public void TheNpcWarFieldsSkippedBattleIsFoughtAtOnceAndTheWarFieldTakesItsResultBack()
        {
            ModelJobTests.NewPlayerOnServer();
            using (Masters())
            using (NpcWarField())
            {
                HeapManager.Remove("EventSchedule");
                ModelFacade.Get<UserModel>().ResetData();
                // The war field as its scene builds it, kept over the scene's reload to stand for the one built again there.
                var root = new GameObject("NPCWarField");
                Object.DontDestroyOnLoad(root);
                var warField = (WarField)new WarFieldFactory().CreateWarField(root, new GameObject("Stage"), 9, new UserModel(), new List<ILootModel>());
                // Its controller, given the war field and the UI root's parts that the battle hides, registers the war field's commands.
                var controller = root.AddComponent<WarFieldController>();
                var ui = new GameObject("UI Root").AddComponent<UIRootController>();
                foreach (var part in new[] { "unitStatusRoot", "areaTypeIconRoot" }) typeof(UIRootController).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, new GameObject(part));
                typeof(UIRootController).GetField("dimmerWidget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui, new GameObject("DimmerRoot").AddComponent<UIWidget>());
                typeof(WarFieldController).GetProperty("WarField").SetValue(controller, warField);
                typeof(WarFieldController).GetProperty("UIRootController").SetValue(controller, ui);
                typeof(WarFieldController).GetMethod("InitializeCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);

                // The user's unit acts and meets the enemy's units in its area (the area controllers set the start and end areas); the battle dialog's choice.
                IPlayer user = warField.GetPlayerBySide(1);
                foreach (var routine in new[] { user.ProcessBeginningOfTurn(), warField.GetPlayerBySide(2).ProcessBeginningOfTurn(), user.ProcessBeginningOfUnitAction() })
                    while (routine.MoveNext()) { }
                warField.StartArea = warField.NPCAreas.GetAreaByID(1);
                warField.EndArea = warField.NPCAreas.GetAreaByID(2);
                warField.SetUnitsInBattle(user.Deck.Units[0], warField.GetPlayerBySide(2).Deck.Units[0]);
                warField.SetCurrentBattleDeck(new Landetix.Model.Deck.UserDeckModelBuilder().BuildByID(1));
                warField.SetEnemyUnitIdMap(new Dictionary<int, uint> { { 0, 1 } });
                warField.ExecuteBattle(3);
                for (int i = 0; i < 50 && Application.loadedLevelName != "NpcWarField"; i++) PlayerLoop.Step();

                // The battle is fought at once: the user's side beats the three units, and the war field's scene is loaded again.
                var result = (BattleResult)HeapManager.Get("NPCWarField.BattleResult");
                Assert.Equal(1u, result.GetWonSide());
                Assert.Equal(3, result.defendingUnitIndex);
                Assert.NotNull(HeapManager.Get("NPCWarField.ForReplay.BattleInitParam"));
                Assert.Equal("NpcWarField", Application.loadedLevelName);

                // The war field, back, finishes the battle with the result: the battle won, counted, the area cleared, the result taken.
                warField.FinishBattle(result);
                for (int i = 0; i < 30 && HeapManager.Get("NPCWarField.BattleResult") != null; i++) PlayerLoop.Step();
                Assert.Null(HeapManager.Get("NPCWarField.BattleResult"));
                Assert.Equal(1u, warField.CurrentBattle.WonSide);
                Assert.Equal(1u, warField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalBattleCount);
                Assert.Equal(1u, warField.UserNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea);
                Assert.Equal(UserNPCWarFieldSessionDataEntry.BattleStatusType.BattleResult, new Landetix.Model.NPCWarField.UserNPCWarFieldSessionModelBuilder().Build().BattleStatus);

                // The war field's flow ends with its object; the saves under way are waited for.
                Object.Destroy(root);
                ITransactionRequest saved = HeapManager.UpdateDirtyDao(false);
                for (int i = 0; i < 50 && !saved.IsDone; i++) PlayerLoop.Step();
                PlayerLoop.Reset();
                foreach (string key in new[] { "NPCWarField.BattleInitParam", "NPCWarField.ForReplay.BattleInitParam", "EventSchedule" }) HeapManager.Remove(key);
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
