/*
 * Builds a FriendModel from a friend entry, that friend's per-friend data and the searched player
 * information. The character type ID comes from the player information when it passes validation;
 * otherwise the builder looks up the character by its ID and uses that character's type.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.Friend
{
	public class FriendBuilder
	{
		/// <summary>
		/// Created once in the constructor and reused by every Build call that needs the fallback
		/// lookup.
		/// </summary>
		private CharacterBuilder characterBuilder;
		
		public FriendBuilder()
		{
			characterBuilder = new CharacterBuilder();
		}
				
		public FriendModel Build(FriendDaoEntry userFriendDaoEntry,
		                         UserEachFriendDataEntry userEachFriendDataEntry,
		                         SearchedPlayerInfomation friendPlayerDataInfo)
		{
			uint characterTypeID = friendPlayerDataInfo.CharacterCurrentCharacterTypeID;
			// Only an invalid reported type triggers the extra character lookup, so valid IDs cost
			// nothing beyond the check.
			if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID)) {
				CharacterModel characterModel = characterBuilder.BuildByCharacterID(friendPlayerDataInfo.CharacterID);
				characterTypeID = characterModel.CharacterTypeID;
			}
			return new FriendModel(userFriendDaoEntry,
			                       userEachFriendDataEntry,
			                       friendPlayerDataInfo,
			                       characterTypeID);
		}
	}
}
