using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Boumaru;
using Landetix.Library.Boumaru.Transaction;
using Landetix.Model.RankMatch;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The jobs on the event server: the PvP opponent search, the rank match's entrance up to its matching, its grade decided after it closes.
    [Collection("Engine loop")]
    public class EventServerJobTests
    {
        // Both servers started for a player logged in on the game server, the event server on a
        // free loopback port; all put back at the end.
        private sealed class Servers : IDisposable
        {
            private readonly string endpointBefore = Environment.GetEnvironmentVariable("BOUMARU_ENDPOINT");
            private readonly string settingBefore = BoumaruSetting.Instance.Endpoint;

            public Servers()
            {
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                string endpoint = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Environment.SetEnvironmentVariable("BOUMARU_ENDPOINT", endpoint);
                BoumaruSetting.Instance.Endpoint = endpoint;
                PlayerLoop.Reset();
                SakashoServer.Install();
                BoumaruServer.Start();
                SakashoManager.CreateInstance();
                SakashoPlayer.CreatePlayer(json => { }, error => Assert.Fail(error.ToString()));
                PlayerLoop.Step();
            }

            // Steps frames in real time (the event server answers over HTTP) until done, at most 10 s.
            public static void StepUntil(Func<bool> done)
            {
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (!done() && clock.Elapsed.TotalSeconds < 10)
                {
                    PlayerLoop.Step();
                    System.Threading.Thread.Sleep(5);
                }
                Assert.True(done(), "not done in 10 s");
            }

            public void Dispose()
            {
                HeapManager.Remove(BoumaruApiRequestFunction.SessionKey);
                HeapManager.Remove(BoumaruApiRequestFunction.TokenKey);
                BoumaruSetting.Instance.Endpoint = settingBefore;
                Environment.SetEnvironmentVariable("BOUMARU_ENDPOINT", endpointBefore);
                PlayerLoop.Reset();
            }
        }

        // Runs a routine's steps to its end on the event server (at most 10 s), as a job would.
        private static void Run(System.Collections.IEnumerator steps) => Servers.StepUntil(() => !steps.MoveNext());

        [Fact]
        public void APvpWinAgainstAListedPlayerPostsItsResultEarnsItsPointsMoneyAndPointRewardsAndAllIsKept()
        {
            object models = HeapManager.Remove("UserEventDataModel"), results = HeapManager.Remove("UserEventResultDataModel");
            try
            {
                using (new Servers())
                using (var player = new KeptChangesJobTests.NewPlayer())
                {
                    // A new player after the tutorial's starter deck, with the balances the login fetches.
                    ModelJobTests.Run(new TransactionJob(new Landetix.TransactionObject.SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 })));
                    Landetix.Model.Inventory.InventoryModel.Initialize();
                    new Landetix.Model.User.UserFacadeBuilder().BuildDefault().InitializeUserData();
                    var userModel = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>();
                    userModel.ResetData();
                    // The starter deck's characters grown to their level max, stronger than the first listed player's unit.
                    foreach (var entry in TeldaRel.Transaction.Dao.GetInstance<UserCharacterData>().Entries<UserCharacterDataEntry>())
                    {
                        var model = new Landetix.Model.Character.UserCharacterBuilder().BuildByID(entry.ID);
                        entry.CharacterExp = model.CharacterModel.GetRequiredExpOfLevel(model.CharacterMaxLevel);
                    }
                    int money = userModel.Money;

                    // The event as PvpRoot builds and runs it, with no screen handlers.
                    var schedule = new Landetix.Events.EventScheduleBuilder().BuildOpeningEventSchedules().First(e => e.Schemes.Any(x => x is Landetix.Events.Schemes.Pvp));
                    var root = new GameObject("PvpRoot");
                    root.AddComponent<PvpDeckVerifier>().Initialize(1);
                    var builder = root.AddComponent<PvpEventBuilder>();
                    builder.Initialize(schedule);
                    bool built = false, launched = false;
                    builder.BuildEvent(root, new TransactionCommunication(null, null, null, null, null, null), () => built = true);
                    Servers.StepUntil(() => built);
                    var behaviour = root.GetComponent<PvpEventBehaviour>();
                    behaviour.Run(() => launched = true);
                    Servers.StepUntil(() => launched);
                    Assert.NotNull(HeapManager.Get(BoumaruApiRequestFunction.SessionKey));

                    // The opponents: the game server's other players nearest in rating, each built from its deck's first unit.
                    var opponents = root.GetComponentInChildren<PvpEventOpponentCollection>().Opponents;
                    Assert.Equal(SakashoServer.OtherPlayers.Select(p => (uint)p["player_id"]).OrderBy(p => p).Take(3), opponents.Select(o => o.UserID));
                    var named = SakashoServer.OtherPlayers.ToDictionary(p => (uint)p["player_id"], p => (string)p["nickname"]);
                    Assert.All(opponents, o => Assert.Equal(named[o.UserID], ((Component)o).GetComponent<PvpUserName>().Name));
                    Assert.All(opponents, o => Assert.Equal(3, o.Unit.Characters.Count));

                    // The player skips the battle's scene (the battle is fought at once), chooses the first and spends one battle power:
                    // the first listed player (rating 1500, grade B of events.json) is worth the B row's points and money.
                    var user = root.GetComponentInChildren<PvpUser>();
                    bool skipping = false;
                    user.GetComponent<PvpEventUserSetting>().ToggleSkipBattle(on => skipping = on);
                    Servers.StepUntil(() => skipping);
                    IPvpOpponent chosen = opponents[0];
                    Assert.Equal((20, 200), (chosen.AvailablePoint, chosen.AvailableMoney));
                    Assert.True(behaviour.SelectOpponent(chosen));
                    PlayerLoop.Step();
                    Assert.True(behaviour.DecideOpponentSelection());
                    var rating = user.GetComponent<PvpEventUserRating>();
                    Assert.Equal(1500, rating.Value);
                    bool decided = false, left = false;
                    Servers.StepUntil(() => decided || (decided = behaviour.DecideBattlePower(1)));

                    // The result posted moves the rating by the event server's rule, and the result screen opens.
                    Servers.StepUntil(() => left || (left = behaviour.FinishResult()));
                    Assert.Equal(1500 + 16, rating.Value);
                    // Won: the points, the money, the point reward at 10 (an evolution stone) and range 1's reward on leaving it (100 money).
                    var status = user.GetComponent<PvpEventUserStatus>();
                    Assert.Equal((1, 20), (status.WinCount, status.Point));
                    Assert.Equal(money + 200 + 100, userModel.Money);
                    Assert.Equal(1u, Landetix.Model.Inventory.InventoryModel.Count(Landetix.Model.Inventory.InventoryItemType.EvolutionMaterial, 1));
                    var fetch = new BoumaruGetEventBattleRatingTransaction(22001);
                    ModelJobTests.Run(new TransactionJob(fetch));
                    Assert.Equal(rating.Value, fetch.PvpRating.Rating);

                    // The event data is kept: a fresh login reads the battle, the rating, the points and the rewards back.
                    Servers.StepUntil(() => !HeapManager.IsDirtyDaoExists);
                    player.Save();
                    player.Login();
                    Landetix.Model.Inventory.InventoryModel.Initialize();
                    Assert.Equal(money + 300, new Landetix.Model.UserModel().Money);
                    Assert.Equal(1u, Landetix.Model.Inventory.InventoryModel.Count(Landetix.Model.Inventory.InventoryItemType.EvolutionMaterial, 1));
                    HeapManager.Remove("UserEventDataModel");
                    HeapManager.Remove("UserEventResultDataModel");
                    var read = new Landetix.Events.Common.UserEventDataModelCollection().FindByEventID(22001, true)
                        .GetUserEventSchemeData<Landetix.Events.Schemes.Pvp, Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel>();
                    Assert.Equal(1, read.BattleCount);
                    Assert.Equal(Landetix.Events.Common.UserEventData.PvpUserEventSchemeDataModel.BattleStateType.Null, read.BattleState);
                    var readResult = new Landetix.Events.Common.UserEventResultDataModelCollection().FindByEventID(22001, true)
                        .GetUserEventResultSchemeData<Landetix.Events.Schemes.Pvp, Landetix.Events.Common.UserEventResultData.PvpUserEventResultSchemeDataModel>();
                    Assert.Equal((rating.Value, 20), (readResult.Rating, readResult.Point));
                }
            }
            finally
            {
                // The user model all share keeps the battle power spent: it is given back for the tests after.
                Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().BattlePower.RecoverFully();
                HeapManager.Remove(typeof(Landetix.Dao.MutableDao.UserVirtualCurrency).ToString());
                HeapManager.Remove("UserEventDataModel");
                HeapManager.Remove("UserEventResultDataModel");
                if (models != null) HeapManager.Add("UserEventDataModel", models);
                if (results != null) HeapManager.Add("UserEventResultDataModel", results);
            }
        }

        // A new player after the tutorial's starter deck on both servers and the PvP event built as PvpRoot builds it, with
        // no screen handlers but those play adds before running it; the event data and the battle power given back at the end.
        private static void PvpPlayer(Action<GameObject, PvpEventBehaviour> play)
        {
            object models = HeapManager.Remove("UserEventDataModel"), results = HeapManager.Remove("UserEventResultDataModel");
            try
            {
                using (new Servers())
                using (new KeptChangesJobTests.NewPlayer())
                {
                    ModelJobTests.Run(new TransactionJob(new Landetix.TransactionObject.SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 })));
                    Landetix.Model.Inventory.InventoryModel.Initialize();
                    new Landetix.Model.User.UserFacadeBuilder().BuildDefault().InitializeUserData();
                    Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().ResetData();
                    var schedule = new Landetix.Events.EventScheduleBuilder().BuildOpeningEventSchedules().First(e => e.Schemes.Any(x => x is Landetix.Events.Schemes.Pvp));
                    var root = new GameObject("PvpRoot");
                    root.AddComponent<PvpDeckVerifier>().Initialize(1);
                    var builder = root.AddComponent<PvpEventBuilder>();
                    builder.Initialize(schedule);
                    bool built = false;
                    builder.BuildEvent(root, new TransactionCommunication(null, null, null, null, null, null), () => built = true);
                    Servers.StepUntil(() => built);
                    play(root, root.GetComponent<PvpEventBehaviour>());
                    // The queue ends before the next test: what the event sent last (a save) is answered first.
                    var last = TransactionManager.EnqueueAndExec(new Landetix.TransactionObject.SakashoGetFriendsLimit(limit => { }));
                    Servers.StepUntil(() => last.IsDone);
                }
            }
            finally
            {
                Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().BattlePower.RecoverFully();
                HeapManager.Remove(typeof(Landetix.Dao.MutableDao.UserVirtualCurrency).ToString());
                HeapManager.Remove("UserEventDataModel");
                HeapManager.Remove("UserEventResultDataModel");
                if (models != null) HeapManager.Add("UserEventDataModel", models);
                if (results != null) HeapManager.Add("UserEventResultDataModel", results);
            }
        }

        // The launch screen, shown while another device saves the player's data (so the server takes no save with the token before).
        private sealed class OtherDeviceSavesAtLaunch : GameBehaviour, IPvpEnterLaunchHandler
        {
            public System.Collections.IEnumerator Execute(IPvpUserRating userRating, bool isInitialVisit, bool isOpponentsUpdated, bool isRatingGradehanged, bool isOpponentsExpired, bool isAfterBattle)
            {
                bool saved = false;
                SakashoPlayerData.SavePlayerData(new string[0], "{}", null, false, null, json => saved = true, error => saved = true);
                while (!saved) yield return null;
            }
        }

        [Fact]
        public void APvpFirstVisitWhoseLastSaveIsRefusedEndsItsSetupAsFailed()
        {
            PvpPlayer((root, behaviour) =>
            {
                root.AddComponent<OtherDeviceSavesAtLaunch>();
                bool launched = false;
                behaviour.Run(() => launched = true);
                Servers.StepUntil(() => root.GetComponent<PvpEventUserInitializer>() == null);
                Assert.False(launched);
            });
        }

        // The result screen, which keeps the opponent it shows.
        private sealed class ResultScreen : GameBehaviour, IPvpEnterResultHandler
        {
            public IPvpOpponent Shown;

            public System.Collections.IEnumerator Execute(bool didUserWin, IPvpOpponent lastOpponent, IPvpPointReward pointReward, IPvpPointRangeReward pointRangeReward, IPvpNextPointRangeReward nextPointRangeReward)
            {
                Shown = lastOpponent;
                yield break;
            }
        }

        [Fact]
        public void APvpBattleAfterWhichTheListingFindsNoOneStillEndsInItsResult()
        {
            PvpPlayer((root, behaviour) =>
            {
                var result = root.AddComponent<ResultScreen>();
                bool launched = false, skipping = false, decided = false;
                behaviour.Run(() => launched = true);
                Servers.StepUntil(() => launched);
                var user = root.GetComponentInChildren<PvpUser>();
                user.GetComponent<PvpEventUserSetting>().ToggleSkipBattle(on => skipping = on);
                Servers.StepUntil(() => skipping);
                var opponents = root.GetComponentInChildren<PvpEventOpponentCollection>();
                IPvpOpponent chosen = opponents.Opponents[0];
                Assert.True(behaviour.SelectOpponent(chosen));
                PlayerLoop.Step();
                Assert.True(behaviour.DecideOpponentSelection());

                // The other players leave the game server, so the listing after the battle finds no one.
                ((List<System.Text.Json.Nodes.JsonObject>)SakashoServer.OtherPlayers).Clear();
                Servers.StepUntil(() => decided || (decided = behaviour.DecideBattlePower(1)));
                Servers.StepUntil(() => result.Shown != null);
                Assert.Equal(chosen.UserID, result.Shown.UserID);
                Assert.Empty(opponents.Opponents);
                Assert.Equal(1, user.GetComponent<PvpEventUserStatus>().BattleCount);
            });
        }

        [Fact]
        public void ACallAfterTheEventServerForgotItsSessionsIsAnsweredUnauthorizedAndSentAgainWithANewOne()
        {
            using (new Servers())
            {
                TransactionJob Rating()
                {
                    var job = new TransactionJob(new BoumaruGetEventBattleRatingTransaction(22001));
                    TeldaRel.JobManager.Run(job);
                    Servers.StepUntil(() => job.IsDone);
                    return job;
                }
                Assert.True(Rating().IsSuccess);
                object session = HeapManager.Get(BoumaruApiRequestFunction.SessionKey);

                BoumaruServer.Start();
                Assert.True(Rating().IsSuccess);
                Assert.NotNull(HeapManager.Get(BoumaruApiRequestFunction.SessionKey));
                Assert.NotEqual(session, HeapManager.Get(BoumaruApiRequestFunction.SessionKey));
            }
        }

        // A new player on both servers, with the balances the login fetches and the rank match system of event 22002 started;
        // the system ended, and the league a test entered and the balances taken out of the heap, at the end.
        private static void RankMatchPlayer(Action<KeptChangesJobTests.NewPlayer> play)
        {
            using (new Servers())
            using (var player = new KeptChangesJobTests.NewPlayer())
            {
                try
                {
                    ModelJobTests.Run(new TransactionJob(new Landetix.TransactionObject.SakashoGetRemainingForCurrencyIds(new[] { 100, 101, 103, 105 })));
                    Landetix.Model.Inventory.InventoryModel.Initialize();
                    Run(RmcSystemAPI.InitializeRankMatchSystem(22002));
                    play(player);
                }
                finally
                {
                    RmcSystemAPI.FinalizeRankMatchSystem();
                    HeapManager.Remove(typeof(Landetix.Dao.ImmutableDao.RmcLeagueMemberData).ToString());
                    HeapManager.Remove(typeof(Landetix.Dao.MutableDao.UserVirtualCurrency).ToString());
                }
            }
        }

        [Fact]
        public void ARankMatchTermCalculatedBeforeNowGivesItsRewardToAPlayerOfItsLeagueOnceAndItIsKept()
        {
            RankMatchPlayer(player =>
            {
                var userModel = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>();
                userModel.ResetData();
                int money = userModel.Money;
                // The player entered the league of term 2's day (day 0, calculated in 2023).
                Run(RmcTransactionAPI.EntryToLeague(RmcEventPeriodAPI.GetDayOfTermID(2), RmcDaoAPI.LeagueMemberData));

                // As the city checks the rank match rewards (CityController): the term's reward for the player's grade and grade change, given and noted.
                List<RmcRewardAPI.RewardsInfo> Check()
                {
                    var rewards = new List<RmcRewardAPI.RewardsInfo>();
                    var failed = new List<RmcRewardAPI.RewardsInfo>();
                    Run(RmcRewardAPI.CheckRewards(RmcTime.Now, rewards, failed));
                    RmcRewardAPI.GiveRewardsToPlayer(rewards);
                    RmcRewardAPI.UpdateGotRewardHistory(rewards, failed);
                    Assert.Empty(failed);
                    return rewards;
                }
                var given = Assert.Single(Check());
                Assert.Equal((2, 1u), (given.TermID, given.Grade));
                Assert.Equal(new uint[] { 38001 }, given.GiftMasterID);
                Assert.Equal(money + 100, userModel.Money);
                Assert.Equal(new[] { 2 }, RmcRewardAPI.GetAcquiredRewards());

                // Kept at the next login; the term is not checked again.
                player.Save();
                player.Login();
                Assert.Equal(money + 100, new Landetix.Model.UserModel().Money);
                Assert.Equal(new[] { 2 }, RmcRewardAPI.GetAcquiredRewards());
                Assert.Empty(RmcRewardAPI.GetUncheckedRewards(RmcTime.Now));
            });
        }

        [Fact]
        public void AfterTheRankMatchClosesTheCityDecidesThePlayersGradeOnceWithItsTrophyKeptAtTheNextLogin()
        {
            RankMatchPlayer(player =>
            {
                // The launch phase notes the event played and when its grade is decided (RmcSceneLaunchPhase); a round's points are kept.
                RmcDaoAPI.RankSaveData.AddToParticipatedEventHistory(22002);
                RmcDaoAPI.RankSaveData.AddDecideGradeAvailableTime(22002, RmcEventPeriodAPI.GetFinalCalculatePeriod().Calculate);
                RmcSessionAPI.TermID = RmcEventPeriodAPI.GetTermID(RmcTime.Now);
                RmcSessionAPI.AcquiredPoint = (uint)RmcPointAPI.GetPointOfSpot(1);
                Assert.True(RmcSessionAPI.FixAcquiredPointInRound(RmcTime.Now));
                player.Save();
                player.Login();

                // The city's check (CityController.CheckRankMatchResults) on a city of blank placeholders, set up as its Initialize does;
                // the scene's overlay layer holds its panel and its camera its two-finger sensor.
                var overlay = DeckEditorJobTests.Blank<Landetix.GameComponent.City.OverlayEffectController>("Overlay", "normalCameras", new Camera[0], "renderTextureCameras", new Camera[0]);
                overlay.OverlayLayer.AddComponent<UIPanel>();
                var camera = DeckEditorJobTests.Blank<Landetix.GameComponent.City.CameraManager>("Camera");
                camera.gameObject.AddComponent<TeldaRel.Touch.TwoFingerPointerSensor>();
                var city = DeckEditorJobTests.Blank<Landetix.GameComponent.City.CityController>("City", "overlayEffectController", overlay, "cameraManager", camera);
                city.EnableTapSensorOperation();
                var check = typeof(Landetix.GameComponent.City.CityController).GetMethod("CheckRankMatchGradeDecided", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                System.Collections.IEnumerator Check(long time) => (System.Collections.IEnumerator)check.Invoke(city, new object[] { time });
                uint[] Trophies() => new Landetix.Model.Inventory.TrophyInventory().Items.Select(item => ((Landetix.Model.Inventory.IInventoryItemTrophy)item).TrophyItemData.ElementID).ToArray();
                // Today the season is open: nothing is decided.
                Run(Check(DateUtil.UnixTimeAsSecs()));
                Assert.Empty(RmcDaoAPI.RankSaveData.DecideGradeHistory);
                Assert.Empty(Trophies());
                // Its last term calculated, within the city's clock, the grade is decided with its trophy; checked again, it stops at once.
                long decided = RmcEventPeriodAPI.GetFinalCalculatePeriod().Calculate;
                Assert.InRange(decided, DateUtil.UnixTimeAsSecs(), int.MaxValue);
                Run(Check(decided));
                Assert.Equal(1u, Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>().Grade); // the event server's, a new player's 0 before
                Assert.False(Check(decided).MoveNext());
                player.Save();
                player.Login();
                Assert.Equal(new[] { 22002 }, RmcDaoAPI.RankSaveData.DecideGradeHistory);
                Assert.Equal(new uint[] { 22002 }, Trophies());
            });
        }

        [Fact]
        public void TheRankMatchEntranceLoadsItsMastersAndGradeAndEntersALeagueWhoseMembersTheMatchingSearchesFirst()
        {
            using (new ModelJobTests.Heap(ModelJobTests.Player(), new UserRankMatchSessionData(new System.Collections.ArrayList()), new UserRankMatchData(new System.Collections.ArrayList()), new UserRankMatchScoreData(new System.Collections.ArrayList())))
            using (new Servers())
            {
                try
                {
                    ModelJobTests.Run(HeapManager.CreateGetAndMergeMastersJob(TransactionSetting.GetMasterClassFullNames(), "GetMasterDao"));
                    // The entrance's steps on the event server, as RmcSceneEntrancePhase.PhaseLoop takes them.
                    Run(RmcSystemAPI.InitializeRankMatchSystem(22002));
                    // The entrance an interval later loads the masters again.
                    long later = RmcTime.Now + RmcParams.UpdateBoumaruMasterIntervalTime + 1;
                    Run(RmcTransactionAPI.GetAllBoumaruMasterIfOld(later));
                    Assert.Equal(later, RmcSessionAPI.LastUpdateBoumaruMasterTime);
                    Run(RmcTransactionAPI.UpdateUserGradeIfOld());
                    int day = RmcEventPeriodAPI.GetDay(RmcTime.Now);
                    Assert.Equal(RmcEventState.Fighting, RmcEventPeriodAPI.GetEventState(RmcTime.Now));
                    Assert.Equal(1u, RmcUserAPI.MyGrade);
                    Run(RmcTransactionAPI.GetLeagueMember(new[] { day }, RmcDaoAPI.LeagueMemberData));
                    Assert.Empty(RmcLeagueAPI.GetLeagueMembers(day));
                    Run(RmcTransactionAPI.EntryToLeague(day, RmcDaoAPI.LeagueMemberData));
                    var others = SakashoServer.OtherPlayers.Select(p => (int)p["player_id"]).Take(9).ToList(); // a league holds ten
                    Assert.Equal(others.Append(RmcParams.SakashoPlayerID), RmcLeagueAPI.GetLeagueMembers(day));
                    // Asked again, the server names the same league.
                    RmcDaoAPI.LeagueMemberData.ClearEntry();
                    Run(RmcTransactionAPI.GetLeagueMember(new[] { day }, RmcDaoAPI.LeagueMemberData));
                    Assert.Equal(others.Append(RmcParams.SakashoPlayerID), RmcLeagueAPI.GetLeagueMembers(day));

                    // The player's place in the league (no scores saved yet) picks the rival spots' weights.
                    RmcSessionAPI.EventID = 22002; // as the launch phase keeps the open event's
                    RmcSessionAPI.TermID = RmcEventPeriodAPI.GetTermID(RmcTime.Now);
                    var position = new RmcLeagueAPI.PositionInfo();
                    Run(RmcLeagueAPI.GetUserPosition(RmcSessionAPI.TermID, position));
                    Assert.True(position.Participated);
                    RmcSessionAPI.LastCheckedPosition = position.Position;

                    // The matching, as the entrance's advance button starts it: the five spots' strength
                    // ranges are the grade's basic rate times each spot's percentages.
                    var spot1 = RmcMatchAPI.GetRateRangeDict(RmcUserAPI.MyGrade)[1];
                    Assert.Equal((500u, 800u), (spot1.LowerLimit, spot1.UpperLimit));
                    Dictionary<uint, RmcOpponentModel> Match()
                    {
                        Dictionary<uint, RmcOpponentModel> found = null;
                        var matching = new TeldaRel.Job(RmcMatchAPI.SearchAndSaveOpponentsRoutine(RmcUserAPI.MyGrade, RmcSessionAPI.LastCheckedPosition, opponents => found = opponents), "RankMatch.MatchMakingTransaction");
                        TeldaRel.JobManager.Run(matching);
                        Servers.StepUntil(() => matching.IsDone);
                        Assert.NotNull(found);
                        return found;
                    }
                    var first = Match();
                    // Each spot holds another of the game server's players in the spot's strength range, named from their saved data.
                    Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, first.Keys.OrderBy(k => k));
                    var players = SakashoServer.OtherPlayers.ToDictionary(p => (uint)p["player_id"], p => (string)p["nickname"]);
                    Assert.Equal(5, first.Values.Select(o => o.PlayerID).Distinct().Count());
                    Assert.All(first.Values, o => Assert.Equal(players[o.PlayerID], o.Name));
                    var ranges = RmcMatchAPI.GetRateRangeDict(RmcUserAPI.MyGrade);
                    Assert.All(first, o => Assert.InRange(o.Value.MainUnitStrength, ranges[o.Key].LowerLimit, ranges[o.Key].UpperLimit));

                    // The round ends with a win on the first spot: its points go to the term being fought.
                    RmcSessionAPI.AcquiredPoint = (uint)RmcPointAPI.GetPointOfSpot(1);
                    Assert.True(RmcSessionAPI.FixAcquiredPointInRound(RmcTime.Now));
                    Assert.Equal((uint)RmcPointAPI.GetPointOfSpot(1), RmcPointAPI.GetTermTotalPoint(RmcSessionAPI.TermID));
                    Assert.Equal(0u, RmcSessionAPI.AcquiredPoint);

                    // Saved, the points read back from the server place the player first in its league,
                    // and the ranking lists the league's members by name with their points.
                    Run(RmcDaoAPI.UpdateDirtyDaoAndWait());
                    Run(RmcLeagueAPI.GetUserPosition(RmcSessionAPI.TermID, position));
                    Assert.Equal(((uint)RmcPointAPI.GetPointOfSpot(1), 1u), (position.Point, position.Position));
                    var ranking = new Landetix.GameComponent.RankMatch.RmcRankingDataRetriever();
                    ranking.StartRetrieveRankingData();
                    Servers.StepUntil(() => ranking.HasFinishedRetrieving);
                    var me = ranking.RankingUserModelByPlayerID[(uint)RmcParams.SakashoPlayerID];
                    Assert.Equal(("A", (uint)RmcPointAPI.GetPointOfSpot(1), 1u), (me.Name, me.Point, me.Position));
                    Assert.All(others, id => Assert.Equal((players[(uint)id], 0u), (ranking.RankingUserModelByPlayerID[(uint)id].Name, ranking.RankingUserModelByPlayerID[(uint)id].Point)));

                    // A second round the same day meets five players it has not met.
                    var second = Match();
                    Assert.Equal(5, second.Values.Select(o => o.PlayerID).Except(first.Values.Select(o => o.PlayerID)).Count());
                }
                finally
                {
                    RmcSystemAPI.FinalizeRankMatchSystem();
                    foreach (string key in TransactionSetting.GetMasterClassFullNames()) HeapManager.Remove(key);
                    HeapManager.Remove(typeof(Landetix.Dao.ImmutableDao.RmcLeagueMemberData).ToString());
                    HeapManager.Remove("RmcOpponentCandidatesHolder");
                }
            }
        }
    }
}
