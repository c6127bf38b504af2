using System.Collections.Generic;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Friend
{
	/// <summary>
	/// A friend, as one cell of the friend lists: the friendship from the server, the player's
	/// public data, and what this device keeps about the friend (the last time they helped).
	/// </summary>
	public class FriendModel : IFriendCellModel
	{
		private readonly SearchedPlayerInfomation info;
		private readonly UserEachFriendDataEntry userEachFriendDataEntry;

		public FriendModel(FriendDaoEntry userFriendDaoEntry, UserEachFriendDataEntry userEachFriendDataEntry,
			SearchedPlayerInfomation friendPlayerDataInfo, uint characterTypeID)
		{
			this.info = friendPlayerDataInfo;
			this.userEachFriendDataEntry = userEachFriendDataEntry;
			ID = userFriendDaoEntry.ID;
			CharacterCurrentCharacterTypeID = characterTypeID;
			LastPlayTime = userFriendDaoEntry.PlayerUpdatedAt;
			FriendRelation = FriendRelation.Friend;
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

		/// <summary>
		/// Seconds since the epoch at which the friend last helped the user.
		/// </summary>
		public long LastHelpTime
		{
			get { return userEachFriendDataEntry.LastHelpTime; }
		}
	}
}
