/*
 * Opening and closing times as longs, with checks for whether a given time is before the opening
 * or after the closing.
 */
namespace Landetix.Model.Ranking
{
    public interface IRewardSchedule
    {
        long OpenedAt { get; }

        long ClosedAt { get; }

        bool IsBeforeOpen (long time);

        bool IsAfterClose (long time);
    }
}
