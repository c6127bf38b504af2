/*
 * Rx notification kinds: OnNext is 0, OnError is 1, OnCompleted is 2.
 */
namespace UniRx
{
    public enum NotificationKind
    {
        OnNext = 0,
        OnError = 1,
        OnCompleted = 2
    }
}
