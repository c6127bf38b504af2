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
    // The jobs on the event server: the PvP opponent search, the rank match's entrance up to its matching.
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

        [Fact]
        public void ThePvpSearchOpensASessionAndListsTheGameServersOtherPlayersNearestInRating()
        {
            using (new Servers())
            {
                // The first call posts the session itself, which no longer waits behind it (30 s).
                var finder = new GameObject("finder").AddComponent<PvpOpponentFinder>();
                finder.Initialize(22001, null, new List<UserBlackListDataEntry>());
                bool found = false;
                finder.FindOpponents(0, 1, () => found = true);
                Servers.StepUntil(() => found);
                Assert.NotNull(HeapManager.Get(BoumaruApiRequestFunction.SessionKey));

                var listing = new BoumaruGetEventBattleListingTransaction(22001, 0, 1, null);
                var job = new TransactionJob(listing);
                TeldaRel.JobManager.Run(job);
                Servers.StepUntil(() => job.IsDone);
                var listed = listing.PvpListing.Opponents.Select(o => o.PlayerID).ToList();
                Assert.Equal(SakashoServer.OtherPlayers.Select(p => (uint)p["player_id"]).OrderBy(p => p).Take(3), listed);
                Assert.Equal(1500, listing.PvpListing.OwnerRating.Rating);
                // The finder's opponents are the listed players, built from the data the game server holds of them.
                Assert.Equal(PvpOpponentFinderConditionType.Available, finder.Condition);
                Assert.Equal(listed.OrderBy(p => p), finder.OpponentModels.Select(o => o.ID).OrderBy(p => p));
                var named = SakashoServer.OtherPlayers.ToDictionary(p => (uint)p["player_id"], p => (string)p["nickname"]);
                Assert.All(finder.OpponentModels, o => Assert.Equal(named[o.ID], o.User.Name));
                Assert.All(finder.OpponentModels, o => Assert.Equal(3, o.UserDeckCharacters.Count));
            }
        }

        [Fact]
        public void ACallAfterTheEventServerForgotItsSessionsFailsAsANetworkErrorAndTheNextOpensANewOne()
        {
            using (new Servers())
            {
                // (The PvP rating fetch sends its call again on a network error.)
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
                TransactionJob refused = Rating();
                Assert.Equal(TransactionJobErrorType.TransactionJobNetworkError, Assert.IsType<TransactionJobError>(refused.ErrorObj).TransactionJobErrorType);
                Assert.Null(HeapManager.Get(BoumaruApiRequestFunction.SessionKey));

                Assert.True(Rating().IsSuccess);
                Assert.NotEqual(session, HeapManager.Get(BoumaruApiRequestFunction.SessionKey));
            }
        }

        [Fact]
        public void TheRankMatchEntranceLoadsItsMastersAndGradeAndEntersALeagueWhoseMembersTheMatchingSearchesFirst()
        {
            using (new ModelJobTests.Heap(ModelJobTests.Player(), new UserRankMatchSessionData(new System.Collections.ArrayList()), new UserRankMatchData(new System.Collections.ArrayList())))
            using (new Servers())
            {
                try
                {
                    ModelJobTests.Run(HeapManager.CreateGetAndMergeMastersJob(TransactionSetting.GetMasterClassFullNames(), "GetMasterDao"));
                    // The entrance's steps on the event server, as RmcSceneEntrancePhase.PhaseLoop takes them.
                    bool Run(System.Collections.IEnumerator steps) { Servers.StepUntil(() => !steps.MoveNext()); return true; }
                    Run(RmcSystemAPI.InitializeRankMatchSystem(22002));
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
                    RmcSessionAPI.TermID = RmcEventPeriodAPI.GetTermID(RmcTime.Now);
                    var position = new RmcLeagueAPI.PositionInfo();
                    Run(RmcLeagueAPI.GetUserPosition(RmcSessionAPI.TermID, position));
                    Assert.True(position.Participated);
                    RmcSessionAPI.LastCheckedPosition = position.Position;

                    // The matching, as the entrance's advance button starts it: the five spots' strength
                    // ranges are the grade's basic rate times each spot's percentages.
                    var spot1 = RmcMatchAPI.GetRateRangeDict(RmcUserAPI.MyGrade)[1];
                    Assert.Equal((500u, 800u), (spot1.LowerLimit, spot1.UpperLimit));
                    Dictionary<uint, RmcOpponentModel> found = null;
                    var matching = new TeldaRel.Job(RmcMatchAPI.SearchAndSaveOpponentsRoutine(RmcUserAPI.MyGrade, RmcSessionAPI.LastCheckedPosition, opponents => found = opponents), "RankMatch.MatchMakingTransaction");
                    TeldaRel.JobManager.Run(matching);
                    Servers.StepUntil(() => matching.IsDone);
                    // Each spot holds another of the game server's players, named from their saved data.
                    Assert.NotNull(found);
                    Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, found.Keys.OrderBy(k => k));
                    var players = SakashoServer.OtherPlayers.ToDictionary(p => (uint)p["player_id"], p => (string)p["nickname"]);
                    Assert.Equal(5, found.Values.Select(o => o.PlayerID).Distinct().Count());
                    Assert.All(found.Values, o => Assert.Equal(players[o.PlayerID], o.Name));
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
