/*
 * Two queue labels, numbered 1 and 2; zero names neither.
 */
namespace Landetix.TransactionObject
{
    public enum MessageQueueLabel
    {
        HelpReward = 1,
        PvpBattleLog = 2,
    }
}
