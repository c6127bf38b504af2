/*
 * Checks model and data-access rules that need little or no frame stepping: sale periods, weekday
 * schedules and schedule phases, master lookups, tutorial progress, enumerator parallelizing,
 * battle log purging, scenario endings, the player's board transactions, queued user actions, rank
 * match tables, opponent validation and the guide comment chosen by rank. Masters and user data
 * reach the builders through the global HeapManager, so tests that register entries remove them
 * again before returning, and the one static hook is reset in a finally block. Rows are built as
 * Hashtables with the column names the entry constructors read.
 */
using System;
using System.Collections;
using System.Linq;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Model.Scenario;
using Landetix.Model.ScenarioEnding;
using Landetix.Model;
using Landetix.Model.Bbs;
using Landetix.Model.DeckOrganize.InnerState;
using Landetix.Library.UserAction;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using Xunit;

namespace Landetix.Tests
{
    /// <summary>
    /// Shares the "Engine loop" collection so these tests never overlap others that use the same
    /// heap and loop.
    /// </summary>
    [Collection("Engine loop")]
    public class CoreTests
    {
        /// <summary>
        /// Builds the time in local time; the weekday checks below depend on the local calendar
        /// day.
        /// </summary>
        private static long LocalSeconds(int year, int month, int day, int hour)
        {
            return DateUtil.DateTimeToUnixTime(new DateTime(year, month, day, hour, 0, 0, DateTimeKind.Local));
        }

        /// <summary>
        /// A master row with zero start and end times; only the weekday span is set, as DayOfWeek
        /// values where Sunday is 0.
        /// </summary>
        private static ScenarioScheduleMasterEntry WeekdaySpan(DayOfWeek from, DayOfWeek to)
        {
            return new ScenarioScheduleMasterEntry(new Hashtable
            {
                { "id", 1 }, { "scenario_id", 10 }, { "type", 0 }, { "start_time", 0 }, { "end_time", 0 },
                { "from_day_of_week_type", (int)from }, { "to_day_of_week_type", (int)to },
            });
        }

        [Fact]
        public void AGachaProductIsOnSaleOnlyInsideItsPeriod()
        {
            long now = DateUtil.UnixTimeAsSecs();
            Func<long, long, GachaProductDaoEntry> product = (openedAt, closedAt) => new GachaProductDaoEntry(new Hashtable
            {
                { "id", 7 }, { "product_type", 0 }, { "label", 1 }, { "name", "gacha" }, { "price", 100 },
                { "opened_at", openedAt }, { "closed_at", closedAt },
            });

            // A window from 60 s ago to 60 s ahead is on sale; windows wholly past or wholly
            // future are not.
            Assert.True(product(now - 60, now + 60).IsValidPeriod);
            Assert.False(product(now - 120, now - 60).IsValidPeriod);
            Assert.False(product(now + 60, now + 120).IsValidPeriod);
        }

        [Fact]
        public void AWeekdayScheduleOpensOnTheDaysOfItsSpanEvenOverTheWeekEnd()
        {
            // 2026-12-13 is a Sunday, 2026-12-16 a Wednesday.
            var fridayToMonday = new DayOfWeekLimitationModel(WeekdaySpan(DayOfWeek.Friday, DayOfWeek.Monday));

            Assert.True(fridayToMonday.IsInTimeLimitation(LocalSeconds(2026, 12, 13, 12)));
            Assert.False(fridayToMonday.IsInTimeLimitation(LocalSeconds(2026, 12, 16, 12)));
            // From Sunday noon to the end of Monday.
            Assert.Equal(TimeSpan.FromHours(36), fridayToMonday.GetRemaining(LocalSeconds(2026, 12, 13, 12)));
            // A day outside the span has no remaining time at all.
            Assert.Equal(TimeSpan.Zero, fridayToMonday.GetRemaining(LocalSeconds(2026, 12, 16, 12)));
        }

        [Fact]
        public void AScheduleMovesFromAnnouncementToOpenToMoratoriumToExpired()
        {
            var schedule = new Schedule { AnnouncedAt = 1000, OpenedAt = 2000, ClosedAt = 3000, ExpiredAt = 4000 };

            // The announcement phase includes its own start time.
            Assert.True(ScheduleUtil.IsInAnnouncement(schedule, 1000));
            Assert.False(ScheduleUtil.IsIn(schedule, 1999));
            // Open is inclusive at OpenedAt 2000 and exclusive at ClosedAt 3000, the moment the
            // moratorium begins.
            Assert.True(ScheduleUtil.IsIn(schedule, 2000));
            Assert.False(ScheduleUtil.IsIn(schedule, 3000));
            Assert.True(ScheduleUtil.IsInMoratorium(schedule, 3000));
            Assert.True(ScheduleUtil.IsAfterClosed(schedule, 3000));
            Assert.False(ScheduleUtil.IsAfterExpired(schedule, 3999));
            // Expiry is inclusive: 3999 is before it and 4000 is after it.
            Assert.True(ScheduleUtil.IsAfterExpired(schedule, 4000));
        }

        [Fact]
        public void AWarFieldMasterFindsTheFirstAndLastWarFieldOfAScenario()
        {
            Func<int, int, Hashtable> row = (id, scenarioID) => new Hashtable { { "id", id }, { "scenario_id", scenarioID }, { "title", "wf" + id } };
            // Rows are given out of ID order and include another scenario, so the lookups must
            // filter and compare IDs.
            var master = new WarFieldMaster(new ArrayList { row(12, 2), row(3, 1), row(10, 2), row(11, 2) });

            // The order of FindAll's results is not checked; only the set of IDs is.
            Assert.Equal(new uint[] { 10, 11, 12 }, master.FindAllByScenarioID(2).Select(e => e.ID).OrderBy(id => id));
            Assert.Equal(10u, master.GetSmallestByScenarioID(2).ID);
            Assert.Equal(12u, master.GetBiggestByScenarioID(2).ID);
            // A scenario with no rows gives null rather than throwing.
            Assert.Null(master.GetSmallestByScenarioID(5));
        }

        [Fact]
        public void EachTutorialGetsItsOwnProgressWhenFirstAskedFor()
        {
            var tutorials = new UserTutorialData(new ArrayList());
            // The builder finds the tutorial data through the heap, so it is registered first and
            // removed at the end.
            HeapManager.Add(tutorials.DictionaryKey, tutorials);
            var builder = new Landetix.Model.Tutorial.UserTutorialModelBuilder();

            // Asking for tutorial 3 twice and 4 once creates exactly two entries, one per
            // tutorial.
            builder.BuildByTutorialID(3).Clear();
            Assert.False(builder.BuildByTutorialID(4).IsCleared());
            Assert.True(builder.BuildByTutorialID(3).IsCleared());
            Assert.Equal(2, tutorials.Entries<UserTutorialDataEntry>().Count);
            HeapManager.Remove(tutorials.DictionaryKey);
        }

        private static IEnumerator Frames(int count)
        {
            for (int i = 0; i < count; i++) yield return null;
        }

        /// <summary>
        /// Yields a nested enumerator and then one more frame, three frames in all when the nested
        /// one is stepped through.
        /// </summary>
        private static IEnumerator Nested()
        {
            yield return Frames(2);
            yield return null;
        }

        [Fact]
        public void ParallelizedCoroutinesTakeAsManyFramesAsTheLongestOne()
        {
            IEnumerator parallel = Library.Enumerator.GetParallelized(new System.Collections.Generic.List<IEnumerator> { Frames(2), Nested(), Frames(1) });
            int frames = 0;
            while (parallel.MoveNext()) frames++;

            // 3 frames shows the nested routine was expanded; counting it as a single yield would
            // make the longest routine 2 frames.
            Assert.Equal(3, frames);
        }

        [Fact]
        public void PvpBattleLogsKeepTheNewestOnesWithinTheThreshold()
        {
            var logs = new UserPvpBattleLogData(new ArrayList());
            Assert.False(logs.HasEntry());
            // Five logs created at 10, 20, 30, 40 and 50.
            for (int i = 1; i <= 5; i++) logs.Insert(100 + i, i, 1, false, i * 10);

            // Both limits apply: 4 keeps the newest four, 20 to 50, and 25 then drops 20 as older,
            // leaving 30, 40, 50.
            logs.Purge(4, 25);
            Assert.Equal(new long[] { 30, 40, 50 }, logs.Entries<UserPvpBattleLogDataEntry>().Select(e => e.CreatedAt).OrderBy(t => t));
            // With no time limit only the count applies, leaving the two newest.
            logs.Purge(2, null);
            Assert.Equal(new long[] { 40, 50 }, logs.Entries<UserPvpBattleLogDataEntry>().Select(e => e.CreatedAt).OrderBy(t => t));
            Assert.True(logs.IsDirty);
        }

        [Fact]
        public void AWonWarFieldFindsItsScenarioEndingAndItsCharacters()
        {
            var endings = new ScenarioEndingMaster(new ArrayList { new Hashtable { { "id", 4 }, { "war_field_id", 30 }, { "world_id", 2 } } });
            var characters = new ScenarioEndingCharacterMaster(new ArrayList
            {
                new Hashtable { { "id", 1 }, { "scenario_ending_id", 4 }, { "character_id", 10 } },
                new Hashtable { { "id", 2 }, { "scenario_ending_id", 5 }, { "character_id", 11 } },
            });
            HeapManager.Add(endings.DictionaryKey, endings);
            HeapManager.Add(characters.DictionaryKey, characters);

            ScenarioEndingModel ending = new ScenarioEndingBuilder().BuildByWarFieldID(30);
            Assert.Equal(2u, ending.WorldID);
            Assert.Equal(new uint[] { 10 }, ending.CharacterList.Select(c => c.ID));
            // A war field with no ending row gives null.
            Assert.Null(new ScenarioEndingBuilder().BuildByWarFieldID(31));
            HeapManager.Remove(endings.DictionaryKey);
            HeapManager.Remove(characters.DictionaryKey);
        }

        [Fact]
        public void ThePlayersOwnBoardIsCachedWhenCreatedAndForgottenWhenDeleted()
        {
            ModelJobTests.NewPlayerOnServer();
            BbsModel bbs = ModelFacade.Get<BbsModel>();
            // Runs one transaction and steps up to 10 frames until it is done, failing the test
            // unless it succeeded.
            Action<SakashoTransactionObject> run = transaction =>
            {
                ITransactionRequest request = TransactionManager.EnqueueAndExec(transaction);
                for (int frame = 0; frame < 10 && !request.IsDone; frame++) UnityEngine.PlayerLoop.Step();
                Assert.True(request.IsSuccess);
            };

            run(new SakashoBbsCreateThread());
            Assert.True(bbs.IsSelfThreadExisted);
            // Deleting by the stored thread ID must clear the cached board.
            run(new SakashoBbsDeleteThread(bbs.SelfThreadID));
            Assert.False(bbs.IsSelfThreadExisted);
        }

        [Fact]
        public void ASwipeDropsTheTapsItDiscardsAndTheDefaultStateRunsTheRest()
        {
            var taken = new System.Collections.Generic.List<uint>();
            var manager = new UserActionManager();
            manager.AddUserAction(2u, () => taken.Add(2u));
            manager.AddUserAction(1u, () => taken.Add(1u));

            // A swipe runs action 1 and drops action 2 without running it.
            manager.InvokeUserAction(new SwipingState());
            Assert.Equal(new uint[] { 1u }, taken);
            manager.AddUserAction(2u, () => taken.Add(2u));
            // Action 2 is added again; the default state runs it, and the second invocation adds
            // nothing, so actions are removed once run.
            manager.InvokeUserAction(new DefaultState());
            manager.InvokeUserAction(new DefaultState());
            Assert.Equal(new uint[] { 1u, 2u }, taken);
        }

        [Fact]
        public void RankMatchTablesTakeTheRowsUnderTheirNameAndAreEmptiedByClear()
        {
            var misc = new RmcMiscData(new Hashtable());
            // Only the rows under the "Misc" key are read, and the string value "12" is read back
            // as an int.
            misc.Deserialize(new Hashtable { { "Misc", new ArrayList { new Hashtable { { "id", 1 }, { "key", "max" }, { "value", "12" } } } } }, "Misc");
            Assert.Equal(12, misc.GetParamInt("max"));

            misc.ClearEntry();
            // ClearEntry removes the rows, so the same key now throws KeyNotFoundException.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => misc.GetParamInt("max"));
        }

        [Fact]
        public void ASearchedOpponentIsValidOnlyWithAMainUnitTheValidateHookTakes()
        {
            // One searched player whose main unit has the given strength and a single character
            // stored under the string key "1".
            Func<uint, IList> answer = strength => new ArrayList { new Hashtable { { "player_id", 5 }, { "player_data", new Hashtable {
                { "UserMainUnitData", new ArrayList { new Hashtable { { "id", 1 }, { "main_unit_strength", strength }, { "characters", new Hashtable {
                    { "1", new Hashtable { { "character_id", 10100116 }, { "character_matured_character_type_ids", new ArrayList { 3 } }, { "inherited_traits", new Hashtable { { "4", 2 } } } } } } } } } },
                { "UserFacilityData", new ArrayList() } } } } };
            // Validate is a static hook, so it is reset in finally to keep later tests from seeing
            // it.
            try
            {
                UserMainUnitDataEntry.Validate = mainUnit => mainUnit.MainUnitStrength > 0 && mainUnit.Characters.Count > 0;
                RmcIDSearchedOpponentDataEntry opponent = new RmcIDSearchedOpponentData(answer(300)).Entries<RmcIDSearchedOpponentDataEntry>()[0];
                Assert.True(opponent.IsValid);
                // String keys in the answer become integer keys: character "1" and trait "4" are
                // read as 1 and 4.
                Assert.Equal(10100116u, opponent.SearchedMainUnitData.Characters[1].CharacterID);
                Assert.Equal(2u, opponent.SearchedMainUnitData.Characters[1].InheritedTraits[4]);
                // Strength 0 fails the hook, so the opponent is invalid.
                Assert.False(new RmcIDSearchedOpponentData(answer(0)).Entries<RmcIDSearchedOpponentDataEntry>()[0].IsValid);
            }
            finally
            {
                UserMainUnitDataEntry.Validate = null;
            }
        }

        [Fact]
        public void TheFinalResultsGuideCommentIsTheGroupsTightestRankLimitAndTheUnlimitedOneForTheUnranked()
        {
            Func<int, uint, object, Hashtable> row = (id, group, maxRank) => new Hashtable
                { { "id", id }, { "group", group }, { "max_rank", maxRank }, { "content", "c" + id }, { "eye", null }, { "mouth", null } };
            // Group 1 has limits null, 10 and 1; group 2 has only 100, with no unlimited row.
            var master = new ChallengeWarFieldNavCommentMaster(new ArrayList { row(1, 1, null), row(2, 1, 10), row(3, 1, 1), row(4, 2, 100) });

            // Rank 3 takes the tightest limit it fits under, 10 from ID 2, since limit 1 is too
            // small.
            Assert.Equal(2u, master.FindByGroupAndRank(1, 3).ID);
            Assert.Equal(3u, master.FindByGroupAndRank(1, 1).ID);
            // Rank 11 exceeds every limit, so the unlimited row, ID 1, is chosen, as it is for the
            // unranked player.
            Assert.Equal(1u, master.FindByGroupAndRank(1, 11).ID);
            Assert.Equal(1u, master.FindByGroupAndRank(1, null).ID);
            // Group 2 has no unlimited row, so an unranked player gets null.
            Assert.Null(master.FindByGroupAndRank(2, null));
        }

        /// <summary>
        /// Holds the four phase times ScheduleUtil reads, each settable by the test.
        /// </summary>
        private class Schedule : ISchedule
        {
            public long AnnouncedAt { get; set; }
            public long OpenedAt { get; set; }
            public long ClosedAt { get; set; }
            public long ExpiredAt { get; set; }
        }
    }
}
