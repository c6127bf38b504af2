/*
 * Exercises the TeldaRel framework on the single process-wide frame loop. It covers coroutine
 * jobs, async results, localisation, the back-key history, audio banks, Daos in HeapManager,
 * transaction retry and swallow, the web view's scheme bridge and scene switching. Tests drive the
 * loop through RunFrames, which steps until a condition holds or a frame cap runs out, so a hang
 * shows as a failed assertion rather than a stuck run. Tests that change static hooks, timeouts or
 * the history put them back in finally blocks so the next test starts from the defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;
using Text = TeldaRel.Localize.Text;

// The engine's frame loop is one for the whole process: tests that step it must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Landetix.Tests
{
    public class FrameworkTeldaRelTests
    {
        /// <summary>
        /// Checks the condition before every step, so it never steps once the condition is true.
        /// After maxFrames (100 by default) it returns quietly and leaves the caller's asserts to
        /// report the failure.
        /// </summary>
        private static void RunFrames(Func<bool> until, int maxFrames = 100)
        {
            for (int i = 0; i < maxFrames && !until(); i++)
            {
                PlayerLoop.Step();
            }
        }

        /// <summary>
        /// Logs "start" on the first MoveNext, yields once per frame asked for, then logs "end".
        /// With frames 0, both entries are logged in a single step.
        /// </summary>
        private static IEnumerator Record(List<string> log, string name, int frames)
        {
            log.Add(name + " start");
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            log.Add(name + " end");
        }

        /// <summary>
        /// Yields once before throwing, so the exception comes from a job that is already running,
        /// not from its start.
        /// </summary>
        private static IEnumerator Throw()
        {
            yield return null;
            throw new InvalidOperationException("broken");
        }

        [Fact]
        public void SerializeJobRunsInOrderAndStopsAtAFailureButStillRunsTheErrorDialogJob()
        {
            var log = new List<string>();
            var titleJob = new SerializeJob("TitleJob");
            titleJob.AddJob(new Job(Record(log, "a", 2), "a"));
            titleJob.AddJob(new Job(Throw(), "broken"), false);
            titleJob.AddJob(new Job(Record(log, "skipped", 0), "skipped"), false);
            var failures = new List<TransactionError>();
            // Only the third callback is wired; it collects each error handed to the title path.
            var toTitle = new TransactionCommunication(null, null, failures.Add, null, null, null);
            var titleLoadJob = new SerializeJob("TitleLoadJob");
            titleLoadJob.AddJob(titleJob, false);
            // Added with true, this job still runs after titleJob has failed, which the "logged"
            // entry shows. The "skipped" job never logs its start, so titleJob stopped at the
            // throw.
            titleLoadJob.AddJob(new AsyncErrorTransactionJob(titleJob, "TitleErrorDialogJob", toTitle, e => log.Add("logged")), true);

            JobManager.Run(titleLoadJob);
            RunFrames(() => titleLoadJob.IsDone);

            Assert.False(titleLoadJob.IsSuccess);
            Assert.Contains("broken", titleLoadJob.ErrorObj.ErrorMessage);
            // The error reaches toTitle exactly once, and it is the same object titleJob holds.
            Assert.Same(titleJob.ErrorObj, Assert.Single(failures));
            Assert.Equal(new[] { "a start", "a end", "logged" }, log);
        }

        [Fact]
        public void ParallelJobRunsTogetherAndWaitJobFollowsItsTarget()
        {
            var log = new List<string>();
            var parallel = new ParallelJob("parallel");
            parallel.AddJob(new Job(Record(log, "long", 3), "long"));
            parallel.AddJob(new Job(Record(log, "short", 1), "short"));
            var wait = new WaitJob(parallel, "wait");

            JobManager.Run(wait);
            RunFrames(() => wait.IsDone);

            Assert.True(wait.IsSuccess);
            // Both jobs start in the same frame, and the one-frame job ends before the three-frame
            // one. The wait job follows its target and succeeds only after both have ended.
            Assert.Equal(new[] { "long start", "short start", "short end", "long end" }, log);
        }

        /// <summary>
        /// CallFunction returns an unfinished result at once and starts a separate job. That job
        /// finalizes the result with a Timeout error one frame later.
        /// </summary>
        private class Function : AsyncFunction<AsyncResult>
        {
            protected override AsyncResult CallFunction()
            {
                var result = new AsyncResult();
                JobManager.Run(new Job(this.Later(result), "later"));
                return result;
            }

            private IEnumerator Later(AsyncResult result)
            {
                yield return null;
                result.Finalized(new TransactionError(TransactionError.ErrorType.Timeout, "late"));
            }
        }

        private class FunctionJob : ResultfulJob<AsyncResult>
        {
            public FunctionJob()
            {
                // Binds the function and a name. The job counts as done only once the function's
                // result is finalized.
                this.Initialized(new Function(), "function");
            }
        }

        [Fact]
        public void ResultfulJobWaitsForItsResultAndReportsItsError()
        {
            var job = new FunctionJob();
            JobManager.Run(job);
            // The job is not done right after Run, because the result is only finalized by the
            // later job.
            Assert.False(job.IsDone);

            RunFrames(() => job.IsDone);

            Assert.False(job.IsSuccess);
            Assert.Equal(TransactionErrorType.Timeout, job.ErrorObj.TransactionErrorType);
        }

        [Fact]
        public void LocalizeFindsAKeyAndFillsItIn()
        {
            Assert.True(Text.ContainsKey("number.with_times"));
            // The argument 3 is filled into the text. An unknown key comes back as the key itself,
            // not as an empty string or an exception.
            Assert.Equal("3 times", Text.Get("number.with_times", 3));
            Assert.Equal("no.such.key", Text.Get("no.such.key"));
        }

        private class Dialog : IBackKeyAcceptable
        {
            public int Backs;

            /// <summary>
            /// Back pops its own element off the history; without that, the next back key would
            /// reach this element again instead of the one below.
            /// </summary>
            public void Back()
            {
                this.Backs++;
                HistoryManager.PopBackableElem();
            }
        }

        [Fact]
        public void BackKeyClosesTheTopElementFirst()
        {
            // The backable stack is static, so elements left by other tests are cleared first, and
            // again at the end.
            HistoryManager.PopAllBackableElem();
            var lower = new Dialog();
            var upper = new Dialog();
            HistoryManager.PushBackableElem(lower);
            HistoryManager.PushBackableElem(upper);

            // Only the top element gets Back, which leaves lower on top of the stack.
            HistoryManager.ProcessBackKey(SceneSwitchManagerSetting.BackkeyTransitionParameters);

            Assert.Equal(1, upper.Backs);
            Assert.Equal(0, lower.Backs);
            Assert.Same(lower, HistoryManager.PeekBackableElem());
            HistoryManager.PopAllBackableElem();
        }

        [Fact]
        public void AudioBankLoadsPlaysToItsEndAndUnloads()
        {
            AudioBank bank = AudioControlManager.AudioProject.GetBank("CommonUISE");
            // Waits until the bank's status has settled before checking that it is READY.
            RunFrames(() => bank.IsEternalStatus);
            Assert.Equal(AudioPartStatus.READY, bank.Status);

            PlayCompletedAudioNotice notice = null;
            AudioEvent played = bank.PlayEvent("Select_Normal", n => notice = n);
            // Playing never completes synchronously; the notice arrives on a later frame, naming
            // the same event.
            Assert.Null(notice);
            RunFrames(() => notice != null);
            Assert.Same(played, notice.AudioEvent);
            Assert.True(played.IsEternalStatus);

            // Unload only marks the bank WillBeRemoved. Once the status settles, the old bank
            // plays nothing and GetBank hands back a different instance.
            bank.Unload();
            Assert.Equal(AudioPartStatus.WillBeRemoved, bank.Status);
            RunFrames(() => bank.IsEternalStatus);
            Assert.Null(bank.PlayEvent("Select_Normal"));
            Assert.NotSame(bank, AudioControlManager.AudioProject.GetBank("CommonUISE"));
        }

        [Fact]
        public void DaoReadsItsEntriesAndAMutableOneTurnsDirtyWhenChanged()
        {
            // One friend row, keyed by target_player_id "7". Its player_id arrives as the string
            // "1" and is read as LoginUserPlayerID 1u.
            var json = new ArrayList
            {
                new Hashtable { { "friend", new Hashtable { { "target_player_id", "7" }, { "player_id", "1" }, { "created_at", "10" }, { "updated_at", "11" } } }, { "player", new Hashtable { { "updated_at", "12" } } } },
            };
            var friends = new Landetix.Dao.ImmutableDao.FriendDao(json);
            // GetInstance finds the Dao only after it is in HeapManager under its DictionaryKey.
            HeapManager.Add(friends.DictionaryKey, friends);

            var found = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.ImmutableDao.FriendDao>();
            Assert.Same(friends, found);
            Assert.Equal(1u, ((Landetix.Dao.ImmutableDao.FriendDaoEntry)found.GetEntry("7")).LoginUserPlayerID);
            // Reading an immutable Dao marks nothing dirty, whereas inserting into the mutable one
            // below does.
            Assert.False(HeapManager.IsDirtyDaoExists);

            var results = new Landetix.Dao.MutableDao.GachaResultDao(new ArrayList());
            HeapManager.Add(results.DictionaryKey, results);
            results.InsertEntry(new Landetix.Dao.MutableDao.GachaResultDaoEntry(1, 100, true));
            Assert.True(HeapManager.IsDirtyDaoExists);
            Assert.Equal(100u, results.GetFirstMatchedEntry<Landetix.Dao.MutableDao.GachaResultDaoEntry>(e => e.IsNew).CharacterID);

            // The heap is shared across tests, so both Daos are taken out again.
            HeapManager.Remove(friends.DictionaryKey);
            HeapManager.Remove(results.DictionaryKey);
        }
        /// <summary>
        /// Each send takes the next queued status. An ERROR answer also sets ErrorObj for the
        /// manager to report. Sent counts the sends, and Ending records which hook closed the
        /// exchange.
        /// </summary>
        private class Exchange : TeldaRel.Transaction.TransactionObject
        {
            public readonly Queue<TransactionStatus> Answers = new Queue<TransactionStatus>();
            public int Sent;
            public string Ending;

            protected override void SendRequest()
            {
                this.Sent++;
                // Dequeue throws on an empty queue, so each exchange needs one queued status for
                // every send the test expects.
                TransactionStatus answer = this.Answers.Dequeue();
                if (answer == TransactionStatus.ERROR)
                {
                    this.ErrorObj = new TransactionError(TransactionError.ErrorType.ClientError, "refused");
                }
                this.Status = answer;
            }

            protected override void OnSuccess() { this.Ending = "success"; }
            protected override void OnError() { this.Ending = "error"; }
            protected override void OnSwallow() { this.Ending = "swallow"; }
        }

        [Fact]
        public void TransactionManagerOffersARetryWhenNoAnswerCameAndSwallowsARefusal()
        {
            var retries = new List<TransactionError>();
            var swallowed = new List<TransactionError>();
            // Both hooks answer their dialogs at once: retry calls onRetry, swallow calls
            // onConfirm, and each records the error it was shown.
            TransactionManager.PopRetryDialog = (error, onRetry, onGoToTitle) => { retries.Add(error); onRetry(); };
            TransactionManager.PopSwallowDialog = (error, onConfirm) => { swallowed.Add(error); onConfirm(); };
            // With a zero timeout, the WAITING answer times out right away and brings up one
            // retry. The resend gets SUCCESS, so Sent ends at 2.
            TransactionSetting.Timeout = 0f;
            try
            {
                var timedOut = new Exchange();
                timedOut.Answers.Enqueue(TransactionStatus.WAITING);
                timedOut.Answers.Enqueue(TransactionStatus.SUCCESS);
                var refused = new Exchange();
                refused.Answers.Enqueue(TransactionStatus.ERROR);

                ITransactionRequest first = TransactionManager.EnqueueAndExec(timedOut);
                ITransactionRequest second = TransactionManager.EnqueueAndExec(refused);
                RunFrames(() => first.IsDone && second.IsDone);

                Assert.True(first.IsSuccess);
                Assert.Equal(2, timedOut.Sent);
                Assert.Equal("success", timedOut.Ending);
                Assert.Equal(TransactionErrorType.Timeout, Assert.Single(retries).TransactionErrorType);
                // A swallowed refusal still counts as a success for the request, and OnSwallow
                // runs instead of OnError.
                Assert.True(second.IsSuccess);
                Assert.Equal("swallow", refused.Ending);
                Assert.Equal("refused", Assert.Single(swallowed).ErrorMessage);
            }
            finally
            {
                TransactionManager.PopRetryDialog = null;
                TransactionManager.PopSwallowDialog = null;
                // Reset to 30 so that later transactions do not time out at once.
                TransactionSetting.Timeout = 30f;
            }
        }
        [Fact]
        public void WebViewDialogHandsItsSchemeToTheGameAndClosesOnTheBackKey()
        {
            var dialog = new BridaFen.WebViewPlus.Ui.DashboardDialog("DashboardDialog");
            var pages = new List<Uri>();
            BridaFen.WebViewPlus.Ui.WebView shown = null;
            var calls = new List<string>();
            int dismissed = 0;
            dialog.OnPageStarted += (view, uri) => { shown = view; pages.Add(uri); };
            dialog.OnDismiss += d => dismissed++;
            dialog.GetJSBridge().AddScheme("landetix", (path, parameters) => calls.Add(path + " " + parameters["id"]));

            dialog.LoadUrl("https://news.example/", true, true);
            // shown is set by OnPageStarted during LoadUrl, so the view's Id is available here.
            int id = shown.Id;
            // The scheme link goes to the handler with its path and decoded query value ("a%20b"
            // becomes "a b"), not to OnPageStarted. That is why pages holds only the loaded URL.
            WebViewPlusNative.WebViewPlusHost.Navigate(id, "landetix://open/shop?id=a%20b");
            // Two back presses still raise OnDismiss only once.
            WebViewPlusNative.WebViewPlusHost.PressBack(id);
            WebViewPlusNative.WebViewPlusHost.PressBack(id);

            Assert.Equal(new[] { new Uri("https://news.example/") }, pages);
            Assert.Equal(new[] { "/open/shop a b" }, calls);
            Assert.Equal(1, dismissed);
        }
        [Fact]
        public void LoadPlayerDataJobPutsThePlayersDaosInTheHeapAndRefusesAnUnknownOne()
        {
            ModelJobTests.NewPlayerOnServer();
            const string tickets = "Landetix.Dao.PlayerData.UserGachaTicketInventoryData";
            var logged = new List<Exception>();

            // Both jobs run at once. The unknown class name makes its job fail and sends a
            // PlayerDataDeserializeException to the log callback, while the known class loads into
            // the heap.
            IJob load = HeapManager.CreateLoadPlayerDataJob(new[] { tickets }, "LoadPlayerDao", logged.Add);
            IJob broken = HeapManager.CreateLoadPlayerDataJob(new[] { "Landetix.Dao.PlayerData.NoSuchData" }, "Broken", logged.Add);
            JobManager.Run(load);
            JobManager.Run(broken);
            RunFrames(() => load.IsDone && broken.IsDone);

            Assert.True(load.IsSuccess);
            Assert.NotNull(HeapManager.Get(tickets));
            Assert.False(broken.IsSuccess);
            Assert.IsType<PlayerDataDeserializeException>(Assert.Single(logged));
            HeapManager.Remove(tickets);
        }
        [Fact]
        public void UpdateDirtyDaoSavesTheChangedDaosForTheNextLoadAndKeepsThemDirtyWhenRefused()
        {
            ModelJobTests.NewPlayerOnServer();
            const string calendar = "Landetix.Dao.PlayerData.UserAdventCalendarData";
            // One row with id 3. Entries are looked up by the id as a string, "3".
            var dao = new Landetix.Dao.PlayerData.UserAdventCalendarData(new ArrayList
            {
                new Hashtable { { "id", 3 }, { "area_id", 5 }, { "campaign_id", 7 }, { "is_opened", false }, { "is_played_cut_scene", false } },
            });
            HeapManager.Add(dao.DictionaryKey, dao);
            var entry = (Landetix.Dao.PlayerData.UserAdventCalendarDataEntry)dao.GetEntry("3");
            // Changing a field is what marks the Dao dirty for UpdateDirtyDao to send.
            entry.IsOpened = true;

            // Sends the dirty Daos; once the answer comes back, none is left dirty.
            ITransactionRequest save = HeapManager.UpdateDirtyDao();
            RunFrames(() => save.IsDone);
            Assert.True(save.IsSuccess);
            Assert.False(HeapManager.IsDirtyDaoExists);

            // Removed from the heap so the load below has to fetch whatever the server saved.
            HeapManager.Remove(calendar);
            IJob load = HeapManager.CreateLoadPlayerDataJob(new[] { calendar }, "LoadPlayerDao", e => Assert.Fail(e.ToString()));
            JobManager.Run(load);
            RunFrames(() => load.IsDone);
            var loaded = (Landetix.Dao.PlayerData.UserAdventCalendarDataEntry)((TeldaRel.Transaction.Dao)HeapManager.Get(calendar)).GetEntry("3");
            Assert.True(loaded.IsOpened);
            // Fields that were not changed also survive the round trip: area_id 5 comes back as
            // 5u.
            Assert.Equal(5u, loaded.AreaID);

            // A server with no player logged in refuses the save: the Dao stays dirty for the next.
            SakashoServer.Install();
            loaded.IsPlayedCutScene = true;
            save = HeapManager.UpdateDirtyDao(false);
            RunFrames(() => save.IsDone);
            Assert.False(save.IsSuccess);
            Assert.True(HeapManager.IsDirtyDaoExists);
            HeapManager.Remove(calendar);
        }

        [Fact]
        public void SceneSwitchLoadsTheSceneAndTheBackKeyReturnsToTheOneBefore()
        {
            // A fresh loop and an empty history, so the back key sees only the scenes this test
            // switches to.
            PlayerLoop.Reset();
            HistoryManager.PopAllBackableElem();
            int completed = 0;
            SceneSwitchManager.OnSceneSwitchComplete = () => completed++;
            try
            {
                SceneSwitchManager.SwitchToScene("SceneA", null, null);
                RunFrames(() => !SceneSwitchManager.IsSceneSwitching);
                SceneSwitchManager.SwitchToScene("SceneB", null, null);
                Assert.True(SceneSwitchManager.IsSceneSwitching);
                // A switch requested while another is running is dropped, so SceneB stays the
                // loaded level.
                SceneSwitchManager.SwitchToScene("Ignored", null, null);
                RunFrames(() => !SceneSwitchManager.IsSceneSwitching);
                Assert.Equal("SceneB", Application.loadedLevelName);
                // Switching away pushes the previous scene, SceneA, onto the history.
                Assert.Equal("SceneA", HistoryManager.PeekLevel());

                HistoryManager.ProcessBackKey(SceneSwitchManagerSetting.BackkeyTransitionParameters);
                RunFrames(() => !SceneSwitchManager.IsSceneSwitching);

                Assert.Equal("SceneA", Application.loadedLevelName);
                // Three completions: SceneA, SceneB and the return to SceneA. The ignored request
                // adds none.
                Assert.Equal(3, completed);
            }
            finally
            {
                SceneSwitchManager.OnSceneSwitchComplete = null;
                // PopLevel returns an empty string once the history is empty, which ends the loop.
                while (HistoryManager.PopLevel() != string.Empty) { }
            }
        }
    }
}
