/*
 * Describes one listed opponent: index, user, rank, offered points and money, ratings, disclosed
 * and gauge-max slots, and unit. ToSaveData gives a string-keyed dictionary.
 */
using Landetix.Dao.PlayerData;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpOpponent
    {
        int Index { get; }
        uint UserID { get; }
        int Rank { get; }
        int AvailablePoint { get; }
        int AvailableMoney { get; }
        int ConsecutiveWinCountBonusMoney { get; }
        int InternalRating { get; }
        int Rating { get; }
        /// <summary>
        /// Holds the owner's ratings as they stood at listing time, next to the opponent's own
        /// ratings above.
        /// </summary>
        int OwnerInternalRatingAtListing { get; }
        int OwnerRatingAtListing { get; }
        List<byte> DisclosedSlots { get; }
        List<byte> SkillGaugeMaxSlots { get; }
        IPvpUnit Unit { get; }

        Dictionary<string, object> ToSaveData();
    }
}
