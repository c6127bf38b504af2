/*
 * One friend-list row. It holds the player's ID, name, rank and favorite clan. It also holds their
 * character's ID, experience, luck, current and matured type IDs, inherited traits, rarity and
 * limit-break level, along with the last play time and the relation to the viewer.
 */
using System.Collections.Generic;

namespace Landetix.Model.Friend
{
    public interface IFriendCellModel
    {
        uint ID { get; }
        string Name { get; }
        uint Rank { get; }
        uint FavoriteClanID { get; }

        // CharacterInfo
        uint CharacterID { get; }
        uint CharacterExp { get; }
        uint CharacterLuck { get; }
        uint CharacterCurrentCharacterTypeID { get; }

        IList<uint> CharacterMaturedCharacterTypeIDs { get; }

        // InheritedTraits
        IDictionary<uint, uint> InheritedTraits { get; }

        uint CharacterRarity { get; }

        long LastPlayTime { get; }

        /// <summary>
        /// FriendRelation.Unknown, value 4, is the state where the relation has not been added or
        /// updated.
        /// </summary>
        FriendRelation FriendRelation { get; }

        uint CharacterLimitBreakLevel { get; }
    }
}
