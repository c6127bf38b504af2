/*
 * Tracks the player's PvP progress. It holds points with their previous value, battle and win
 * counts, and consecutive wins with a money bonus rate. It also holds battle log purge state,
 * first battle time and per-type tutorial flags.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserStatus
    {
        int Point { get; }
        int LastPoint { get; }
        int BattleCount { get; }
        int WinCount { get; }
        int ConsecutiveWinCount { get; }
        double ConsecutiveWinCountMoneyBonusRate { get; }
        bool HasPurgedOldBattleLog { get; }
        long? FirstBattleAt { get; }

        void PurgedOldBattleLog();
        void FinishBattle(bool didUserWin, IPvpOpponent opponent);
        void FinishTutorial(int tutorialType);
        bool IsTutorialFinished(int tutorialType);
        int GetCurrentPointRange();
        /// <summary>
        /// Maps any given point to a range, while GetCurrentPointRange takes no argument, so this
        /// works for points other than the stored one.
        /// </summary>
        int GetPointRangeByPoint(int point);
    }
}
