/*
 * Builds a FriendRequestModel from a friend request entry, the requesting player's searched
 * information and the relation between the two players. The character type ID is taken from the
 * player information when it passes validation; otherwise the builder looks up the character by ID
 * and uses its type.
 */
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.Friend
{
	public class FriendRequestBuilder
	{
		/// <summary>
		/// Created once per builder and reused only when a reported character type ID fails
		/// validation.
		/// </summary>
		private CharacterBuilder characterBuilder;

		public FriendRequestBuilder()
		{
			characterBuilder = new CharacterBuilder();
		}

		public FriendRequestModel Build(FriendRequestDaoEntry userFriendRequestDaoEntry,
		                                SearchedPlayerInfomation friendPlayerDataInfo,
		                                FriendRelation friendRelation)
		{
			uint characterTypeID = friendPlayerDataInfo.CharacterCurrentCharacterTypeID;
			// The fallback trusts the character record found by CharacterID to supply a usable
			// type ID.
			if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID)) {
				CharacterModel characterModel = characterBuilder.BuildByCharacterID(friendPlayerDataInfo.CharacterID);
				characterTypeID = characterModel.CharacterTypeID;
			}
			return new FriendRequestModel(userFriendRequestDaoEntry,
			                              friendPlayerDataInfo,
			                              friendRelation,
			                              characterTypeID);
		}
	}
}
