/*
 * Loads every stored deck-slot record whose UserCharacterID equals the given ID and wraps each one
 * in a UserDeckCharacterModel.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.DeckCharacter
{
	public class UserDeckCharacterBuilder
	{
		public UserDeckCharacterBuilder()
		{
		}

		/// <summary>
		/// Returns a new list on each call, in the order the DAO yields its matches, and the list
		/// is empty when no record matches.
		/// </summary>
		public IList<UserDeckCharacterModel> BuildByUserCharacterID(uint id)
		{
			var userDeckCharacterDataEntryList = 
				DaoFacade.GetDao<UserDeckCharacterData>().GetAllMatchedEntry<UserDeckCharacterDataEntry>(
					data => data.UserCharacterID == id);

			IList<UserDeckCharacterModel> userDeckCharacterList = new List<UserDeckCharacterModel>();

			foreach (var userDeckCharacterDataEntry in userDeckCharacterDataEntryList) {
				userDeckCharacterList.Add(new UserDeckCharacterModel(userDeckCharacterDataEntry));
			}
			return userDeckCharacterList;
		}
	}
}
