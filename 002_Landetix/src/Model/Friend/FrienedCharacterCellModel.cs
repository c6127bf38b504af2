/*
 * Adapts a FriendCharacterModel to IFriendCellModel so a friend list can show an owner and their
 * character. Every property forwards to the wrapped model except FriendRelation, which is fixed at
 * construction and is Unknown by default, and FavoriteClanID, which always returns 1.
 */
using System.Collections.Generic;

namespace Landetix.Model.Friend
{
    public class FrienedCharacterCellModel : IFriendCellModel
    {
        /// <summary>
        /// Every property reads friendCharacterModel, so it must be non-null.
        /// </summary>
        public FrienedCharacterCellModel(FriendCharacterModel friendCharacterModel, FriendRelation friendRelation = FriendRelation.Unknown)
        {
            this.friendCharacterModel = friendCharacterModel;
            this.friendRelation = friendRelation;
        }

        private FriendCharacterModel friendCharacterModel;
        private FriendRelation friendRelation;

        /// <summary>
        /// ID is the owner's player ID, not the character ID.
        /// </summary>
        public uint ID
        {
            get { return friendCharacterModel.OwnerPlayerID; }
        }

        public string Name
        {
            get { return friendCharacterModel.OwnerName; }
        }

        public uint Rank
        {
            get { return friendCharacterModel.Rank; }
        }

        public uint FavoriteClanID
        {
            get { return 1; }
        }

        public uint CharacterID
        {
            get { return friendCharacterModel.CharacterID; }
        }

        public uint CharacterExp
        {
            get { return friendCharacterModel.CharacterExp; }
        }

        public uint CharacterLuck
        {
            get { return friendCharacterModel.Luck; }
        }

        public uint CharacterCurrentCharacterTypeID
        {
            get { return friendCharacterModel.CurrentCharacterTypeID; }
        }

        public IList<uint> CharacterMaturedCharacterTypeIDs
        {
            get { return friendCharacterModel.MaturedCharacterTypeIDs; }
        }

        /// <summary>
        /// Calls GetInheritedTraits on every read instead of caching the result.
        /// </summary>
        public IDictionary<uint, uint> InheritedTraits
        {
            get { return friendCharacterModel.GetInheritedTraits(); }
        }

        public uint CharacterRarity
        {
            get { return friendCharacterModel.Rarity; }
        }

        public long LastPlayTime
        {
            get { return friendCharacterModel.LastPlayTime; }
        }

        public FriendRelation FriendRelation
        {
            get { return friendRelation; }
        }

        public uint CharacterLimitBreakLevel
        {
            get { return friendCharacterModel.CharacterLimitBreakLevel; }
        }
    }
}
