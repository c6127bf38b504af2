/*
 * Tests war field play: the score kept while areas are taken and the field is won, and a whole war
 * field built by `WarFieldFactory` in which a unit moves, takes the enemy's home and the round
 * passes. Table rows come from `ModelJobTests.Row`. The second test puts all the master and player
 * tables it needs into the heap through `ModelJobTests.Heap`, which the `using` block disposes
 * when the test ends. Frames are stepped by hand after `PlayerLoop.Reset`, each loop with a frame
 * limit.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.Model;
using Landetix.Model.WarField.Loot;
using UnityEngine;
using Xunit;
using WarFieldUser = Landetix.GameComponent.WarField.Model.Player.User;

namespace Landetix.Tests
{
    // The war field's main jobs: a run built by the factory (moving a unit, the turns and rounds), the chained war field's score.
    [Collection("Engine loop")]
    public class WarFieldJobTests
    {
        /// <summary>
        /// It builds a route node and an area on their own game objects from single rows, using the
        /// same id for both. This is enough for scoring, which needs areas but not a whole war
        /// field.
        /// </summary>
        private static Area NewArea(uint id, uint areaType)
        {
            var node = new GameObject("Node").AddComponent<Node>();
            node.Initialize(new WarFieldRouteNodeMasterEntry(ModelJobTests.Row("id", id, "column", 1, "row", 1)));
            var area = new GameObject("Area" + id).AddComponent<Area>();
            area.Initialize(new WarFieldAreaMasterEntry(ModelJobTests.Row("id", id, "area_type", areaType)), node);
            return area;
        }

        [Fact]
        public void TakingAScoredAreaScoresItOnceAndWinningWithEveryOneTakenAddsThePerfectBonus()
        {
            PlayerLoop.Reset();
            // Area type 3 scores 500, taking every area adds 1000, and the unit bonus is 200. Type
            // 2 has no score entry.
            var config = new WarFieldChainConfigMasterEntry(ModelJobTests.Row("id", 1, "score_setting",
                ModelJobTests.Row("area_score_map", ModelJobTests.Row(3, 500), "area_perfect_score", 1000, "unit_perfect_score", 200)));
            var user = new GameObject("User").AddComponent<WarFieldUser>();
            user.Initialize(1, new List<WarFieldEventMasterEntry>(), null, null);
            Area fort = NewArea(1, 3), castle = NewArea(2, 2);
            var areas = new List<IArea> { fort, castle };
            var score = new GameObject("Score").AddComponent<WarFieldScore>();
            // The stored high score is 400, so the first 500 points beat it.
            score.Initialize(config.ScoreSetting, null, new UserWarFieldChainScoreDataEntry { HighScore = 400 }, 1, new List<uint> { 2 });
            score.SetupTargetArea(areas);
            var got = new List<string>();
            // Each score event is recorded as text, so the whole sequence can be compared at once.
            score.GotScore += data => got.Add(data.ScoreType + " " + data.ScoreAdded + " " + data.Score + (data.IsHighScoreUpdated ? " high" : ""));

            // The fort is occupied three times, before and after the user owns it, yet only one
            // fort score is recorded. The castle, type 2, records nothing.
            score.OccupyArea(fort);
            fort.ChangeOwnerPlayer(user);
            castle.ChangeOwnerPlayer(user);
            score.OccupyArea(fort);
            score.OccupyArea(fort);
            score.OccupyArea(castle);
            // Winning with an empty player list adds the unit bonus (500 + 200 = 700). Both areas
            // are owned by the user, so the area bonus follows (700 + 1000 = 1700).
            score.WinWarField(1, new List<IPlayer>(), areas);

            Assert.Equal(new[] { "OccupyAreaFort 500 500 high", "DefeatUnitPerfect 200 700", "OccupyAreaPerfect 1000 1700" }, got);
        }

        /// <summary>
        /// A single row wrapped as a one-row table.
        /// </summary>
        private static ArrayList One(params object[] pairs)
        {
            return new ArrayList { ModelJobTests.Row(pairs) };
        }

        [Fact]
        public void AUnitSentToTheEnemysHomeMovesThereTakesItAndTheTurnPassesOnToTheNextRound()
        {
            PlayerLoop.Reset();
            var none = new ArrayList();
            // War field 7: the user's home (area 1) with one route to the enemy's home (area 2); unit 1 starts at home.
            using (new ModelJobTests.Heap(ModelJobTests.Player(), ModelJobTests.Ranks(), ModelJobTests.StaminaInterval(100000),
                new WarFieldMaster(One("id", 7, "limit_turn", 3, "user_unit_max", 5, "action_count_per_turn", ModelJobTests.Row(1, 1, 2, 1), "units", One("unit_id", 1, "area_id", 1))),
                new WarFieldAreaMaster(new ArrayList { ModelJobTests.Row("id", 1, "war_field_id", 7, "area_type", 1, "route_node_id", 1), ModelJobTests.Row("id", 2, "war_field_id", 7, "area_type", 2, "route_node_id", 2) }),
                new WarFieldRouteNodeMaster(new ArrayList { ModelJobTests.Row("id", 1, "war_field_id", 7, "column", 1, "row", 1), ModelJobTests.Row("id", 2, "war_field_id", 7, "column", 1, "row", 3) }),
                new WarFieldRouteEdgeMaster(One("id", 1, "war_field_id", 7, "start_node_id", 1, "end_node_id", 2)),
                new WarFieldEventMaster(none), new UserWarFieldEventPreLotData(none), new UserWarFieldEventTriggerLotData(none), new UserWarFieldData(none), new WarFieldSkillMaster(none),
                new WarFieldEnemyUnitMaster(none), new WarFieldCutSceneShotMaster(none), new ScenarioMaster(none), new WarFieldBattleLotteryMaster(none), new ScenarioScheduleMaster(none),
                new UserCityData(none), new UserFacilityData(none),
                // The user's deck 1: one character in unit 1.
                new UserDeckCharacterData(One("id", 1, "deck_id", 1, "unit_id", 1, "slot_id", 1, "user_character_id", 1)),
                new Landetix.Dao.PlayerData.UserCharacterData(One("id", 1, "character_id", 100)),
                new CharacterMaster(One("id", 100, "enhancement_type", 2, "exp_by_level_type", 2, "enhancement_level_max", 10, "attribute_id", 2, "belonging_to", 1,
                    "skill_id", 1, "super_skill_id", 1, "character_type_id", 1, "rarity", 1, "luck_max", 5, "life_p_min", 100, "enhancement_life_p_max", 100)),
                new AttributeMaster(One("id", 2)), new ClanMaster(One("id", 1)), new BattleActiveSkillMaster(One("id", 1)),
                new CharacterTypeMaster(One("id", 1)), new BattlePassiveSkillMaster(One("id", 1, "is_invalid", true)),
                new LimitBreakMaster(none), new CharacterLineageMaster(none), new CharacterExtraFeatureMaster(none), new CharacterTypeEffectMaster(none)))
            {
                // The factory reads every table registered above. `Run` starts the phases that the
                // loop below drives frame by frame.
                var warField = new WarFieldFactory().CreateWarField(new GameObject("WarField"), new GameObject("Stage"), 7, new UserModel(), 1, new List<ILootModel>(), null, null);
                warField.Run();
                IUnit unit = warField.GetPlayerBySide(1).Deck.Units[0];
                IArea home = warField.GetAreaByID(1), enemyHome = warField.GetAreaByID(2);
                // Steps up to 10 frames until the war field waits for the user to act; until then
                // the unit stays at home.
                for (int i = 0; i < 10 && !warField.IsMainOfUnitAction; i++) PlayerLoop.Step();
                Assert.Same(home, unit.CurrentArea);

                // Selecting the enemy's home sends the unit along the one route; `Select` returns
                // true when the choice is taken.
                Assert.True(enemyHome.Select());
                // Steps up to 30 frames until round 2 begins.
                for (int i = 0; i < 30 && warField.CurrentRound < 2; i++) PlayerLoop.Step();

                Assert.Same(enemyHome, unit.CurrentArea);
                Assert.Equal(new[] { unit }, enemyHome.CurrentUnits);
                Assert.Empty(home.CurrentUnits);
                // The unit's arrival makes side 1 the owner of the enemy's home.
                Assert.Equal(1u, enemyHome.CurrentOwnerSide);
                Assert.Equal(2u, warField.CurrentRound);
                // In round 2 the current player is side 1 again, so the turn passed through the
                // rest of round 1 and came back to the user.
                Assert.Equal(1u, warField.GetCurrentPlayer().Side);
            }
        }
    }
}
