/*
 * Holds the player's rating as an internal value, a shown value and a grade, each paired with a
 * Last counterpart.
 */
using System;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserRating
    {
        int InternalValue { get; }
        int Value { get; }
        string ValueGrade { get; }
        int LastInternalValue { get; }
        int LastValue { get; }
        string LastValueGrade { get; }
        /// <summary>
        /// Takes the battle count and the consumed battle power as well as the outcome. Its result
        /// arrives through an Action&lt;bool&gt; callback, not a return value.
        /// </summary>
        void FinishBattle(bool didUserWin, IPvpOpponent opponent, int battleCount, int consumedBattlePower, Action<bool> callback);
    }
}
