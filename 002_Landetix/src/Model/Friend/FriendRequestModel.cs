/*
 * Presents a friend request as an IFriendCellModel by combining the request row with the
 * requesting player's searched info. ID and last play time come from the request entry, and the
 * character type and relation come from the caller. Every other property reads info on each
 * access.
 */
using System.Collections.Generic;
using Landetix.Dao.ImmutableDao;

namespace Landetix.Model.Friend
{
	/// <summary>
	/// A friend request, sent or received, as one cell of the friend lists.
	/// </summary>
	public class FriendRequestModel : IFriendCellModel
	{
		/// <summary>
		/// Most properties read from this field on each get rather than storing their own values.
		/// </summary>
		private readonly SearchedPlayerInfomation info;

		public FriendRequestModel(FriendRequestDaoEntry userFriendRequestDaoEntry, SearchedPlayerInfomation friendPlayerDataInfo,
			FriendRelation friendRelation, uint characterTypeID)
		{
			this.info = friendPlayerDataInfo;
			// ID is the request entry's ID, not the player's.
			ID = userFriendRequestDaoEntry.ID;
			// The current character type comes from the argument rather than from info.
			CharacterCurrentCharacterTypeID = characterTypeID;
			// The request entry's PlayerUpdatedAt serves as the last play time shown for the cell.
			LastPlayTime = userFriendRequestDaoEntry.PlayerUpdatedAt;
			FriendRelation = friendRelation;
		}

		public uint ID { get; private set; }
		public string Name { get { return info.Name; } }
		public uint Rank { get { return info.Rank; } }
		public uint FavoriteClanID { get { return info.FavoriteClanID; } }
		public uint CharacterID { get { return info.CharacterID; } }
		public uint CharacterExp { get { return info.CharacterExp; } }
		public uint CharacterLuck { get { return info.CharacterLuck; } }
		public uint CharacterLimitBreakLevel { get { return info.CharacterLimitBreakLevel; } }
		public uint CharacterCurrentCharacterTypeID { get; private set; }
		public IList<uint> CharacterMaturedCharacterTypeIDs { get { return info.CharacterMaturedCharacterTypeIDs; } }
		public IDictionary<uint, uint> InheritedTraits { get { return info.InheritedTraits; } }
		public uint CharacterRarity { get { return info.CharacterRarity; } }
		public long LastPlayTime { get; private set; }
		public FriendRelation FriendRelation { get; private set; }
	}
}
