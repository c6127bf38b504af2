/*
 * Main object kinds numbered 1 to 4: battle, gacha, login and evolution.
 */
namespace Landetix.HadoopLogs
{
    public enum MainObjectType
    {
        BATTLE       = 1,
        GACHA        = 2,
        LOGIN        = 3,
        EVOLUTION    = 4,
    }
}
