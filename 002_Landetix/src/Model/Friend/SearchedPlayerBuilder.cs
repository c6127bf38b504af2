/*
 * Turns searched player information into a SearchedPlayerModel. The caller supplies the id, the
 * last play time and the friend relation. All other fields except the character type ID are copied
 * from the search result. The type ID is the reported current one when it passes validation;
 * otherwise a CharacterBuilder looks up the character by its ID and that character's type is used.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.Model.Friend
{
	public class SearchedPlayerBuilder
	{
		public SearchedPlayerBuilder()
		{
		
		}

		public SearchedPlayerModel BuildBySearchedPlayerInfo(uint id, SearchedPlayerInfomation searchedPlayerInfo, long lastPlayTime, FriendRelation friendRelation)
		{				
			uint characterTypeID = searchedPlayerInfo.CharacterCurrentCharacterTypeID;
			if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID)) {
				// A new CharacterBuilder is created on each call, but only on this invalid-type
				// path.
				CharacterBuilder characterBuilder = new CharacterBuilder();
				CharacterModel characterModel = characterBuilder.BuildByCharacterID(searchedPlayerInfo.CharacterID);
				characterTypeID = characterModel.CharacterTypeID;
			}
			// The argument order must match the SearchedPlayerModel constructor. Only
			// characterTypeID here may differ from the searched information.
			return new SearchedPlayerModel(id, 
                      searchedPlayerInfo.Name,
                      searchedPlayerInfo.Rank,
                      searchedPlayerInfo.FavoriteClanID,
                      searchedPlayerInfo.CharacterID,
                      searchedPlayerInfo.CharacterExp,
                      searchedPlayerInfo.CharacterLuck,
                      searchedPlayerInfo.CharacterLimitBreakLevel,
                      characterTypeID,
                      searchedPlayerInfo.CharacterMaturedCharacterTypeIDs,
                      searchedPlayerInfo.InheritedTraits,
                      searchedPlayerInfo.CharacterRarity,
                      lastPlayTime,
                      friendRelation
			);
		}
	}
}
