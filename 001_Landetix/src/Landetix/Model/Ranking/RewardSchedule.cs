namespace Landetix.Model.Ranking
{
    /// <summary>
    /// The window in which a ranking's rewards can be claimed, in the unit its callers give (the
    /// reward handlers pass milliseconds). The opening time is inside the window, the closing time is not.
    /// </summary>
    public class RewardSchedule : IRewardSchedule
    {
        public RewardSchedule(long openedAt, long closedAt)
        {
            OpenedAt = openedAt;
            ClosedAt = closedAt;
        }

        public long OpenedAt { get; private set; }

        public long ClosedAt { get; private set; }

        public bool IsBeforeOpen(long time)
        {
            return time < OpenedAt;
        }

        public bool IsAfterClose(long time)
        {
            return ClosedAt <= time;
        }
    }
}
