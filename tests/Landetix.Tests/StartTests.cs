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

            IJob job = HeapManager.CreateGetAndMergeMastersJob(new[] { typeof(RankMaster).FullName }, "GetMasterDao");
            JobManager.Run(job);
            // The masters are parsed on the thread pool; the frames wait for them.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!job.IsDone && clock.ElapsedMilliseconds < 10000)
            {
                PlayerLoop.Step();
                System.Threading.Thread.Sleep(1);
            }

            Assert.True(job.IsSuccess);
            Assert.IsType<RankMaster>(HeapManager.Get(typeof(RankMaster).ToString()));
        }
    }
}
