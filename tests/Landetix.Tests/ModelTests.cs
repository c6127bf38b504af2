/*
 * Tests of single models: the level and exp table, the time line's events, cut scenes and their
 * save data, extra-feature matching, reading another player's data, unit restrictions, friend
 * sorting, the enhancement schedule, the gacha information bar, ranking scores and scene loading
 * tips. Master data is built in place as lists of Hashtable rows, one row per entry with column
 * names as keys. A test that puts a Dao in HeapManager under its DictionaryKey removes it again in
 * a finally block, so the next test does not read stale masters. Some tests reuse the Row and
 * NewPlayerOnServer helpers of ModelJobTests, or run inside TutorialJobTests.NewPlayer().
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Animation;
using Landetix.Model.Character.ExtraFeature;
using Landetix.Model.CutScene;
using Landetix.Model.Curve;
using Landetix.Model.DeckOrganize;
using Landetix.Model.Friend;
using Landetix.Model.Level;
using Landetix.Model.Character;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Friend;
using Xunit;
using Key = Landetix.Model.Level.LevelExpModel.LevelExpMapKey;

namespace Landetix.Tests
{
    public class ModelTests
    {
        [Fact]
        public void LevelExpModelGivesTheLevelReachedWithAnAmountOfExp()
        {
            // Levels 1..5, 10 exp from level 1 to 2 growing to 40 from 4 to 5: totals 0, 10, 30, 60, 100.
            var model = new LevelExpModel(PowerModel.Normal, 10, 40, 1, 5);

            // The steps between levels are 10, 20, 30 and 40, so the running totals rise by ten
            // more each level.
            Assert.Equal(new uint[] { 0, 10, 30, 60, 100 }, model.LevelExpMap.ConvertAll(p => p[Key.EXP]));
            // 9 exp is one short of the 10 that level 2 needs, so the lookup falls back to the
            // last pair whose total is not above the amount: level 1.
            Assert.Equal(1u, model.GetMinimumPairOf(Key.EXP, 9)[Key.LEVEL]);
            // An amount equal to a total reaches that level, so 30 gives level 3, not level 2.
            Assert.Equal(3u, model.GetMinimumPairOf(Key.EXP, 30)[Key.LEVEL]);
            // An amount past the last total stays at the top level, 5, instead of running off the
            // table.
            Assert.Equal(5u, model.GetMinimumPairOf(Key.EXP, 5000)[Key.LEVEL]);
            // The same lookup works the other way round: keyed by level it gives that level's exp
            // total.
            Assert.Equal(60u, model.GetMinimumPairOf(Key.LEVEL, 4)[Key.EXP]);
        }

        [Fact]
        public void TimeLineRaisesEachChangeOnce()
        {
            var timeLine = new TimeLine();
            int suspended = 0, resumed = 0;
            timeLine.Suspended += () => suspended++;
            timeLine.Resumed += () => resumed++;

            // The time line is not suspended yet, so this Resume must raise nothing; the final
            // count of one Resumed proves it.
            timeLine.Resume();
            timeLine.Suspend();
            // A second Suspend in a row changes nothing, so Suspended is raised only once.
            timeLine.Suspend();
            Assert.True(timeLine.IsSuspended);
            timeLine.Resume();

            Assert.Equal(1, suspended);
            Assert.Equal(1, resumed);
            Assert.False(timeLine.IsSuspended);
        }
            [Fact]
        public void ACutScenePlaysItsGroupsInOrderAndItsPlayCountSurvivesTheSaveData()
        {
            var first = new List<ICutSceneAction>();
            var second = new List<ICutSceneAction>();
            // The cut scene has id 5 and two action groups, each an empty list.
            var cutScene = new Landetix.Model.Tutorial.CutScene(5, new List<List<ICutSceneAction>> { first, second });

            IEnumerator groups = cutScene.GetActionsIterator();
            Assert.True(groups.MoveNext());
            // The iterator hands out the very list instances given, in the order given.
            Assert.Same(first, groups.Current);
            Assert.True(groups.MoveNext());
            Assert.Same(second, groups.Current);
            // After the last group the iterator ends.
            Assert.False(groups.MoveNext());

            cutScene.IncrementPlayCount();
            cutScene.IncrementPlayCount();
            // The reloaded scene has no groups; only its play count comes from the save data.
            var reloaded = new Landetix.Model.Tutorial.CutScene(5, new List<List<ICutSceneAction>>());
            reloaded.LoadSaveData(cutScene.ToSaveData());

            Assert.Equal(2u, reloaded.PlayCount);
            // The save data keeps the id under "ID"; it is read through ToString, so the test does
            // not depend on how the value is stored.
            Assert.Equal(5u, uint.Parse(cutScene.ToSaveData()["ID"].ToString()));
        }

        [Fact]
        public void ExtraFeaturesMatchAnyOrAllOfTheWantedOnes()
        {
            // The character has feature 1001 in the first list and 5001 in the eighth list; every
            // other list is null.
            var character = new CharacterExtraFeatureModel(1, 10200022, new List<uint> { 1001 }, null, null, null, null, null,
                new List<uint> { 5001 }, null);

            // 1001 is one of the character's features and 5002 is not, so some wanted features
            // match but not all.
            character.Initialize(new List<uint?> { 1001, null, 5002 });
            character.BuildByList();
            Assert.True(character.HasMatchesAny());
            Assert.False(character.HasMatchesAll());

            character.ClearAll();
            // Both wanted ids are among the character's features, so all of them match.
            character.Initialize(new List<uint?> { 1001, 5001 });
            character.BuildByList();
            Assert.True(character.HasMatchesAll());

            // After ClearAll nothing is wanted, and an empty wanted list counts as matching
            // neither any nor all.
            character.ClearAll();
            character.BuildByList();
            Assert.False(character.HasMatchesAny());
            Assert.False(character.HasMatchesAll());
        }

        [Fact]
        public void AnotherPlayersDataThatIsBrokenOrRefusedGivesTheDummy()
        {
            // The saved user data's rows, keyed by their place, as the server answers another player's.
            var row = new Dictionary<string, object>
            {
                { "name", "Player" }, { "rank", "12" }, { "favorite_clan_id", 3 }, { "character_id", 10200022 },
                { "character_exp", 500 }, { "character_luck", 4 }, { "character_rarity", 3 },
                { "character_matured_character_type_ids", new List<object> { 7 } },
                { "inherited_traits", new Dictionary<string, object> { { "1", 42 } } },
            };
            // The row sits under the key "1", in the shape the server returns for another player's
            // data.
            var userData = new Dictionary<string, object> { { "1", row } };

            SearchedPlayerInfomation info = SearchedPlayerInfomation.CreateByDict(userData);
            Assert.False(info.IsDummy);
            // The rank arrives as the string "12" and is parsed to a number.
            Assert.Equal(12u, info.Rank);
            // There is no limit break column in the row, so its level is 0.
            Assert.Equal(0u, info.CharacterLimitBreakLevel);
            Assert.Equal(new uint[] { 7 }, info.CharacterMaturedCharacterTypeIDs);
            // The inherited traits' keys are strings in the row but are looked up by number.
            Assert.Equal(42u, info.InheritedTraits[1]);

            // A rank that cannot be parsed gives the dummy player instead of an exception.
            row["rank"] = "not a number";
            Assert.True(SearchedPlayerInfomation.CreateByDict(userData).IsDummy);
            // Input that is not a dictionary also gives the dummy.
            Assert.True(SearchedPlayerInfomation.CreateByDict("no dictionary").IsDummy);

            row["rank"] = 12;
            // Validate is static and rejects any candidate whose favorite clan is 3, so a
            // well-formed row is refused too; it is set back to null in finally so that other
            // tests are not refused.
            SearchedPlayerInfomation.Validate = candidate => candidate.FavoriteClanID != 3;
            try
            {
                Assert.True(SearchedPlayerInfomation.CreateByDict(userData).IsDummy);
            }
            finally
            {
                SearchedPlayerInfomation.Validate = null;
            }
        }

        [Fact]
        public void AUnitRestrictionHandedInWinsOverOneAddedLater()
        {
            var inner = new UnitRestrictions();
            inner.AddRestriction(1, 1, "inner");
            // The inner restrictions are handed to the constructor; the outer object then adds its
            // own restriction for the same deck 1, unit 1.
            var restrictions = new UnitRestrictions(inner);
            restrictions.AddRestriction(1, 1, "outer");
            restrictions.AddRestriction(2, 1, "second deck");

            // For a key that both hold, the inner one is returned.
            Assert.Equal("inner", restrictions.GetRestriction(1, 1).Message);
            // With only a deck id given, the lookup still finds deck 2's restriction, which was
            // added for unit 1.
            Assert.Equal("second deck", restrictions.GetRestriction(2).Message);
            // Deck 2 has nothing for unit 2, so the lookup gives null.
            Assert.Null(restrictions.GetRestriction(2, 2));
        }

        [Fact]
        public void FriendsSortByRankAndTiesFallToTheTieBreaker()
        {
            // Builds a grid cell for a friend from only the id, rank and last play time; every
            // other field is zero, empty or null.
            FriendListGridContent Friend(uint id, uint rank, long lastPlay) => new FriendListGridContent(null,
                new SearchedPlayerModel(id, "", rank, 0, 0, 0, 0, 0, 0, null, null, 0, lastPlay, FriendRelation.Friend), 0, null);
            var comparer = new FriendComparer();
            // LastComparer decides between friends the main comparer ranks as equal.
            comparer.LastComparer = comparer.GetComparer(FriendSortType.LastPlay, Order.Asc);
            // Friends 1 and 3 share rank 10 and differ only in last play, 100 against 300.
            var friends = new List<IScrollableGridContent> { Friend(1, 10, 100), Friend(2, 30, 100), Friend(3, 10, 300) };

            friends.Sort(comparer.GetComparer(FriendSortType.Rank, Order.Desc));

            // Friend 2, rank 30, leads the descending rank order; the tie at rank 10 goes to the
            // tie-breaker, which places friend 3 (300) before friend 1 (100).
            Assert.Equal(new uint[] { 2, 3, 1 }, friends.ConvertAll(f => ((FriendListGridContent)f).FriendCellModel.ID));
        }

        [Fact]
        public void EnhancementRollsOnTheScheduleOfNowAndAMaturePhaseIsAPlainSuccess()
        {
            // The schedule's window runs from 10 units before to 10 after UnixTime()/1000, so it
            // covers the moment the model is built.
            long now = DateUtil.UnixTime() / 1000;
            // Types 1 and 2 have weight 0 and type 3 has weight 5, so every roll lands on type 3
            // and the results below are fixed.
            var schedules = new CharacterEnhancementEfficiencyScheduleMaster(new ArrayList
            {
                new Hashtable { { "id", 1 }, { "start_at", now - 10 }, { "end_at", now + 10 }, { "opened_at", 0 }, { "closed_at", 0 },
                    { "notification", true }, { "type1_efficiency", 1 }, { "type1_weight", 0 }, { "type2_efficiency", 2 },
                    { "type2_weight", 0 }, { "type3_efficiency", 3 }, { "type3_weight", 5 } },
            });
            HeapManager.Add(schedules.DictionaryKey, schedules);
            try
            {
                CharacterEnhancementEfficiencyScheduleModel model = new CharacterEnhancementEfficiencyScheduleBuilder().BuildDefault();
                model.Initialize();

                Assert.True(model.Notification);
                // Type 3 comes back as UltraSuccess with its efficiency of 3.
                Assert.Equal(EnhancementEfficiency.EfficiencyType.UltraSuccess, model.GetEfficiency(false).type);
                Assert.Equal(3f, model.GetEfficiency(false).efficiency);
                // Passed true, which the test name calls the mature phase, the roll gives a plain
                // Success.
                Assert.Equal(EnhancementEfficiency.EfficiencyType.Success, model.GetEfficiency(true).type);
            }
            finally
            {
                HeapManager.Remove(schedules.DictionaryKey);
            }
        }

        [Fact]
        public void AnEnhancementWithABaseAndNoMaterialListYetCostsNothing()
        {
            using (TutorialJobTests.NewPlayer())
            {
                // A user character row with only an id and a character id, built with the Row
                // helper.
                var entry = new Landetix.Dao.PlayerData.UserCharacterDataEntry(ModelJobTests.Row("id", 1, "character_id", 10200022));
                var model = new EnhancementModel { BaseCharacter = new UserCharacterBuilder().BuildByUserCharacterData(entry) };

                // With a base character set but no material list, the model still answers and
                // charges nothing.
                Assert.Equal(0u, model.RequiredMoney);
                // Asking the cost of adding null also gives 0.
                Assert.Equal(0u, model.RequiredMoneyIfAdded(null));
            }
        }

        [Fact]
        public void TheInformationBarAdvertisesTheLatestGachaCampaignInItsPeriod()
        {
            // Row 3 has the highest id but is out of its period; of the two rows in period, row 2
            // has both the higher id and the higher class.
            var campaigns = new GachaCampaignBannerMaster(new ArrayList
            {
                new Hashtable { { "id", 1 }, { "class", 1 }, { "is_valid_period", true }, { "link_text", "older" } },
                new Hashtable { { "id", 3 }, { "class", 1 }, { "is_valid_period", false }, { "link_text", "over" } },
                new Hashtable { { "id", 2 }, { "class", 2 }, { "is_valid_period", true }, { "link_text", "latest" } },
            });
            HeapManager.Add(campaigns.DictionaryKey, campaigns);
            try
            {
                // The bar shows row 2's link text; row 3 is passed over because it is out of its
                // period.
                Assert.Equal("latest", new Landetix.Model.Gacha.GachaInformationBarModelBuilder().BuildLatestActiveInformation().LinkText);
            }
            finally
            {
                HeapManager.Remove(campaigns.DictionaryKey);
            }
        }

        [Fact]
        public void ACutSceneBuiltFromShotsPlaysItsGroupsInPlayOrderWithAPartsLaterShotsChained()
        {
            // The shots are listed out of id order, and shot 4 belongs to cut scene 8, so building
            // scene 7 must filter and sort them.
            var daos = new TeldaRel.Transaction.Dao[]
            {
                new TutorialCutSceneShotMaster(new ArrayList
                {
                    new Hashtable { { "id", 3 }, { "cut_scene_id", 7 }, { "play_order", 2 }, { "part_id", 1 }, { "action_id", 1 } },
                    new Hashtable { { "id", 1 }, { "cut_scene_id", 7 }, { "play_order", 1 }, { "part_id", 1 }, { "action_id", 1 },
                        { "setting", new Hashtable { { "1", new Hashtable { { "Resource", 5 } } } } } },
                    new Hashtable { { "id", 2 }, { "cut_scene_id", 7 }, { "play_order", 1 }, { "part_id", 1 }, { "action_id", 2 } },
                    new Hashtable { { "id", 4 }, { "cut_scene_id", 8 }, { "play_order", 1 }, { "part_id", 1 }, { "action_id", 1 } },
                }),
                new CutScenePartMaster(new ArrayList { new Hashtable { { "id", 1 }, { "component_type", 101 }, { "component_controller", "Left" } } }),
                new CutSceneActionMaster(new ArrayList { new Hashtable { { "id", 1 }, { "action", "In" } }, new Hashtable { { "id", 2 }, { "action", "Out" } } }),
            };
            foreach (var dao in daos) HeapManager.Add(dao.DictionaryKey, dao);
            try
            {
                // Builds cut scene 7 from the shot, part and action masters placed in the heap
                // just above.
                var cutScene = new CutSceneBuilder<TutorialCutSceneShotMaster, Landetix.Model.Tutorial.CutScene>().BuildCutSceneByCutSceneID(7);
                var groups = cutScene.GetActionsIterator();

                Assert.True(groups.MoveNext());
                // Play order 1 holds shots 1 and 2, yet the group holds only one action, the one
                // from shot 1.
                var first = Assert.Single((List<ICutSceneAction>)groups.Current);
                // The action carries the shot's id, its action name, the part's component type and
                // controller, and the Resource value from the setting kept under "1".
                Assert.Equal(new object[] { 1u, "In", 101u, "Left", 5 }, new object[] { first.ID, first.Action, first.ComponentType, first.ComponentController, first.Setting["Resource"] });
                var next = first.GetNextActionIterator();
                Assert.True(next.MoveNext());
                // Shot 2, in the same part and play order, is reached by chaining from shot 1
                // rather than as a separate group member.
                Assert.Equal("Out", ((ICutSceneAction)next.Current).Action);
                Assert.True(groups.MoveNext());
                // The second group is play order 2, and the id 3 shows that ID is the shot's id,
                // not its action's.
                Assert.Equal(3u, Assert.Single((List<ICutSceneAction>)groups.Current).ID);
                // Shot 4 of scene 8 never appears, so there are just two groups.
                Assert.False(groups.MoveNext());
            }
            finally
            {
                foreach (var dao in daos) HeapManager.Remove(dao.DictionaryKey);
            }
        }

        [Fact]
        public void NpcWarFieldRankingKeepsTheBestTotalInThePlayerDataThroughASaveAndALoad()
        {
            ModelJobTests.NewPlayerOnServer();
            const string scores = "Landetix.Dao.PlayerData.UserRankingScoreData";
            // The score Dao starts empty and sits under its full class name, the same key used to
            // reload it below.
            HeapManager.Add(scores, new Landetix.Dao.PlayerData.UserRankingScoreData(new ArrayList()));
            var ranking = new Landetix.Model.NPCWarField.Ranking(new Landetix.GameComponent.ChallengeWarField.Model.Ranking.ChallengeWarFieldSakashoRankingMapper("npc7", RankingModeType.Normal, 1000L));

            ranking.Update(new Landetix.Dao.PlayerData.UserNPCWarFieldDataEntry { TotalClearArea = 5 });
            // A lower total later does not replace the best of 5.
            ranking.Update(new Landetix.Dao.PlayerData.UserNPCWarFieldDataEntry { TotalClearArea = 3 });
            ITransactionRequest save = HeapManager.UpdateDirtyDao(false);
            // Frames are stepped until the save finishes or 20 frames pass.
            for (int frame = 0; frame < 20 && !save.IsDone; frame++) UnityEngine.PlayerLoop.Step();
            Assert.True(save.IsSuccess);
            // The Dao is dropped and loaded again, so the score read below must have gone through
            // the server.
            HeapManager.Remove(scores);
            TeldaRel.IJob load = HeapManager.CreateLoadPlayerDataJob(new[] { scores }, "LoadPlayerDao", e => Assert.Fail(e.ToString()));
            TeldaRel.JobManager.Run(load);
            for (int frame = 0; frame < 20 && !load.IsDone; frame++) UnityEngine.PlayerLoop.Step();

            Assert.Equal(5f, new Landetix.Model.Ranking.UserRankingScore("npc7").Get());
            // A ranking never written reads as 0.
            Assert.Equal(0f, new Landetix.Model.Ranking.UserRankingScore("npc8").Get());
            HeapManager.Remove(scores);
        }

        [Fact]
        public void RankedMatchCharactersPrintWithoutTheInstanceIDTheyDoNotHave()
        {
            using (TutorialJobTests.NewPlayer())
            {
                // Both models take the character type of character 10200022 from the character
                // master.
                uint type = new CharacterBuilder().BuildByCharacterID(10200022).CharacterTypeID;
                var strategy = new InheritedTraitSlotStrategyBuilder().Build();
                var none = new List<CharacterTypeModel.MaturedEffectModel>();
                var opponent = new Landetix.Model.RankMatch.RmcOpponentCharacterModel(10200022, 0, 1, 0, type, new List<uint>(), none, 1, null, strategy,
                    TraitModelBuilder.BuildByTraitIDs, new CharacterTypeEffectApplicationModel());
                var user = new Landetix.Model.RankMatch.RmcUserCharacterModel(10200022, 0, 1, 0, type, 0, new List<uint>(), none, null, 1, 1, null, strategy,
                    TraitModelBuilder.BuildByTraitIDs, new CharacterTypeBuilder().BuildByID(type),
                    new CharacterTypeEffectApplicationModel());

                Assert.Contains("CharacterID=10200022", opponent.ToString());
                // The user's model is built without an instance id, and its text shows none for
                // it.
                Assert.Contains("InstanceID=none", user.ToString());
            }
        }

        [Fact]
        public void TheLoadingTipsOfASceneGoOnFromTheLastVisitAndWrapAround()
        {
            // Two tips, A and C, are for City; B is for Title and must never be shown in City.
            var tips = new TipsMaster(new ArrayList
            {
                new Hashtable { { "id", 1 }, { "target_scene_name", "City" }, { "has_illust", false }, { "illust_name", "" }, { "tips", "a" }, { "title", "A" } },
                new Hashtable { { "id", 2 }, { "target_scene_name", "Title" }, { "has_illust", false }, { "illust_name", "" }, { "tips", "b" }, { "title", "B" } },
                new Hashtable { { "id", 3 }, { "target_scene_name", "City" }, { "has_illust", true }, { "illust_name", "c" }, { "tips", "c" }, { "title", "C" } },
            });
            HeapManager.Add(tips.DictionaryKey, tips);
            try
            {
                var model = new Landetix.Model.SceneTransition.SceneTransitionModel();
                var titles = new List<string>();
                for (int i = 0; i < 3; i++)
                {
                    string prefab = model.GetTransitionPrefab("City");
                    // After each call the chosen tip sits in the heap under this key, and the
                    // prefab follows whether that tip has an illustration.
                    var shown = (Landetix.Model.SceneTransition.TransitionTipsParameter)HeapManager.Get("SceneTransition.TransitionParameter");
                    Assert.Equal(shown.HasIllust ? "IllustTipsSceneTransition" : "TipsSceneTransition", prefab);
                    titles.Add(shown.Title);
                }

                // Each visit moves on to the next City tip, and the third visit wraps around to
                // the first.
                Assert.NotEqual(titles[0], titles[1]);
                Assert.Equal(titles[0], titles[2]);
                Assert.DoesNotContain("B", titles);
            }
            finally
            {
                // The model's remembered index for City and its shown tip are removed along with
                // the master, so the next test starts again from the first tip.
                foreach (var key in new[] { tips.DictionaryKey, "SceneTransition.PreviousTipsIndex.City", "SceneTransition.TransitionParameter" }) HeapManager.Remove(key);
            }
        }
    }
}
