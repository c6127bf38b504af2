/*
 * Drives Sakasho calls end to end inside one process. Each server test resets the frame loop and
 * installs a fresh SakashoServer, then makes a call. The call's callback runs only on a later
 * PlayerLoop.Step, so the test steps the loop before it checks what reached the callbacks.
 * StartGame is the shared precondition: it creates a player, so every later call carries a
 * PlayerId. The last test exercises MiniJSON on its own, with no server and no loop.
 */
using System.Collections;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    using MiniJSON = Sakasho.JSON.MiniJSON;

    // The Sakasho SDK's calls, through the native library stand-in to the game server stand-in and
    // back to the callbacks on the engine's main loop.
    public class FrameworkSakashoTests
    {
        /// <summary>
        /// Resets the loop and the server before creating the manager, so no queued callback or
        /// player from an earlier test leaks in. The PlayerId check before and after the create
        /// call proves the call went through the server and was answered within a single frame.
        /// </summary>
        private static void StartGame()
        {
            PlayerLoop.Reset();
            SakashoServer.Install();
            SakashoManager.CreateInstance();
            Assert.Equal(-1, SakashoLoginSetting.PlayerId);
            // The success callback ignores the body. Any error fails the test at once instead of
            // leaving PlayerId at -1 for the later assert to report.
            SakashoPlayer.CreatePlayer(json => { }, error => Assert.Fail(error.ToString()));
            PlayerLoop.Step();
            Assert.True(SakashoLoginSetting.PlayerId > 0);
        }

        [Fact]
        public void AGameTransactionGetsItsAnswerFromTheServerState()
        {
            StartGame();
            var codes = new System.Collections.Generic.List<string>();
            long expireAt = 0;

            for (int call = 0; call < 2; call++)
            {
                // EnqueueAndExec never answers synchronously: right after it, the count still
                // equals call. The inner loop then steps at most 10 frames, stopping as soon as
                // the callback has added one code.
                TransactionManager.EnqueueAndExec(new SakashoPassPhrase((code, expire) => { codes.Add(code); expireAt = expire; }));
                Assert.Equal(call, codes.Count);
                for (int frame = 0; frame < 10 && codes.Count == call; frame++) PlayerLoop.Step();
            }

            // The server keeps the player's passphrase until it expires.
            Assert.Equal(2, codes.Count);
            Assert.Matches("^[A-Z2-9]{12}$", codes[0]);
            // Both calls return the same code, so the second call got the stored passphrase back
            // rather than a newly issued one.
            Assert.Equal(codes[0], codes[1]);
            Assert.True(expireAt > System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        [Fact]
        public void ANicknameWithAListedWordIsRefusedAndAnotherPasses()
        {
            // The shipped master data's ngWords list "admin".
            ModelJobTests.NewPlayerOnServer();
            var answers = new System.Collections.Generic.List<string>();

            foreach (string nickname in new[] { "AdminKnight", "Knight" })
            {
                var texts = new System.Collections.Generic.Dictionary<string, string> { { "nickname", nickname } };
                // Validate returns a wait object, and the loop steps until it is done (at most 10
                // frames) before trying the next nickname. This keeps the answers in the same
                // order as the inputs.
                TeldaRel.IWaitObject check = SakashoNgWordsTransaction.Validate(texts, () => answers.Add(nickname + " ok"), () => answers.Add(nickname + " ng"));
                for (int frame = 0; frame < 10 && !check.IsDone; frame++) PlayerLoop.Step();
            }

            // "AdminKnight" is refused although the listed word is lower case and only part of the
            // name, so matching is not limited to whole, same-case words.
            Assert.Equal(new[] { "AdminKnight ng", "Knight ok" }, answers);
        }

        [Fact]
        public void AServerErrorComesBackToOnErrorWithItsId()
        {
            StartGame();
            // Sends 31 ids (1000 to 1030) in one call. The server answers 400 with the count-over
            // id, so 31 is past the blacklist's limit and the success callback never runs.
            var ids = new int[31];
            for (int i = 0; i < ids.Length; i++) ids[i] = 1000 + i;
            bool succeeded = false;
            SakashoError error = null;

            SakashoPlayerBlacklist.AddToBlacklist(ids, json => succeeded = true, e => error = e);
            PlayerLoop.Step();

            Assert.False(succeeded);
            Assert.Equal(400, error.ResponseCode);
            // ErrorCode is a string, so the enum's integer value is compared as text.
            Assert.Equal(((int)SakashoErrorId.MIDDLEWARE_SERVER_BLACK_LIST_ADD_COUNT_OVER).ToString(), error.ErrorCode);
            Assert.Contains("full", error.ErrorDetailJSON);
        }

        [Fact]
        public void MiniJsonReadsAndWritesTheSdkShapes()
        {
            var decoded = (Hashtable)MiniJSON.jsonDecode("{\"a\": [1, -2.5e1, \"x\\\"\\u00e9\\n\", true, null], \"b\": {}}");
            var list = (ArrayList)decoded["a"];
            Assert.Equal(1L, list[0]);
            Assert.Equal(-25.0, list[1]);
            Assert.Equal("x\"\u00e9\n", list[2]);
            Assert.Equal(true, list[3]);
            Assert.Null(list[4]);
            Assert.Empty((Hashtable)decoded["b"]);

            // An unterminated object gives null, and lastDecodeSuccessful reports the failure.
            // Trailing data after a complete value ("[1] 2") is also rejected.
            Assert.Null(MiniJSON.jsonDecode("{\"a\": 1"));
            Assert.False(MiniJSON.lastDecodeSuccessful);
            Assert.Null(MiniJSON.jsonDecode("[1] 2"));

            // Round trip through the encoder: the nullable int comes back as the long 7, and the
            // tab survives escaping. The null value keeps its key, and the float 0.5 comes back as
            // a double.
            var request = new Hashtable { ["id"] = (int?)7, ["names"] = new ArrayList { "a\tb" }, ["none"] = null, ["rate"] = 0.5f };
            var again = (Hashtable)MiniJSON.jsonDecode(MiniJSON.jsonEncode(request));
            Assert.Equal(7L, again["id"]);
            Assert.Equal("a\tb", ((ArrayList)again["names"])[0]);
            Assert.True(again.ContainsKey("none"));
            Assert.Equal(0.5, again["rate"]);
        }
    }
}
