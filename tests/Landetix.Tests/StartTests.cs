using Landetix.Dao.MasterData;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The login of the first scene (SceneRoot, the login jobs) against the game server stand-in.
    [Collection("Engine loop")]
    public class StartTests
    {
        [Fact]
        public void TheLoginsMasterDownloadPutsEachNamedMasterInTheHeap()
        {
            PlayerLoop.Reset();
            SakashoServer.Install();
            SakashoManager.CreateInstance();
            HeapManager.Remove(typeof(RankMaster).ToString());

            ModelJobTests.Run(HeapManager.CreateGetAndMergeMastersJob(new[] { typeof(RankMaster).FullName }, "GetMasterDao"));
            Assert.IsType<RankMaster>(HeapManager.Get(typeof(RankMaster).ToString()));
        }

        [Fact]
        public void ThePlayerRunsTheCitysLoginThroughToCityRootInitialize()
        {
            // The Player in a process of its own, as it is started: the login leaves its handlers and player data behind.
            var bin = new System.IO.DirectoryInfo(System.AppContext.BaseDirectory.TrimEnd('/', '\\'));
            string root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            string player = System.IO.Path.Combine(root, "stubs", "Player", "bin", bin.Parent.Name, bin.Name, "Player.dll");
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string arg in new[] { player, "City", "--frames", "300" }) start.ArgumentList.Add(arg);
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = System.IO.Directory.CreateTempSubdirectory().FullName;
            using var run = System.Diagnostics.Process.Start(start);
            string log = run.StandardOutput.ReadToEnd();
            run.WaitForExit();

            Assert.Contains("[TitleLoadJob]", log);
            // Initialize runs once the login and the post-login jobs are done; it stops at the HUD's header, which the
            // HUD prefab (art, a blank placeholder) does not hold, and the engine logs that with Initialize on the trace.
            Assert.Contains("at Landetix.SceneRoot.CityRoot.Initialize()", log);
        }
    }
}
