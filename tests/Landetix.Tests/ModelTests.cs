using Landetix.Model.Animation;
using Landetix.Model.Curve;
using Landetix.Model.Level;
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

            Assert.Equal(new uint[] { 0, 10, 30, 60, 100 }, model.LevelExpMap.ConvertAll(p => p[Key.EXP]));
            Assert.Equal(1u, model.GetMinimumPairOf(Key.EXP, 9)[Key.LEVEL]);
            Assert.Equal(3u, model.GetMinimumPairOf(Key.EXP, 30)[Key.LEVEL]);
            Assert.Equal(5u, model.GetMinimumPairOf(Key.EXP, 5000)[Key.LEVEL]);
            Assert.Equal(60u, model.GetMinimumPairOf(Key.LEVEL, 4)[Key.EXP]);
        }

        [Fact]
        public void TimeLineRaisesEachChangeOnce()
        {
            var timeLine = new TimeLine();
            int suspended = 0, resumed = 0;
            timeLine.Suspended += () => suspended++;
            timeLine.Resumed += () => resumed++;

            timeLine.Resume();
            timeLine.Suspend();
            timeLine.Suspend();
            Assert.True(timeLine.IsSuspended);
            timeLine.Resume();

            Assert.Equal(1, suspended);
            Assert.Equal(1, resumed);
            Assert.False(timeLine.IsSuspended);
        }
    }
}
