/*
 * Describes one battle log entry in a list: its outcome, the opponent, a main character, a grade
 * and a rating change.
 */
using Landetix.Model.Character;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpListBattleLog
    {
        PvpBattleResultType ResultType { get; }
        int OpponentPlayerID { get; }
        string OpponentPlayerName { get; }
        UserCharacterModel MainCharacter { get; }
        string Grade { get; }
        /// <summary>
        /// Nullable, so an entry can carry no rating change at all.
        /// </summary>
        int? RatingDiff { get; }
        bool ExceededDispMaximumRating { get; }
        long CreatedAt { get; }
    }

    /// <summary>
    /// Starts at 1, so default(PvpBattleResultType), which is 0, matches neither Won nor Lost.
    /// </summary>
    public enum PvpBattleResultType
    {
        Won = 1,
        Lost = 2,
    }
}
