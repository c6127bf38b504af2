using System.Collections.Generic;
using Landetix.Model.Character;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// All of the user's decks, to tell whether a character is placed in any of them.
	/// </summary>
	public class DecksModel
	{
		private readonly IDictionary<byte, UserDeckModel> deckMap;

		public DecksModel(IDictionary<byte, UserDeckModel> deckMap)
		{
			this.deckMap = deckMap;
		}

		public bool IsOrganized(IUserCharacter userCharacter)
		{
			foreach (UserDeckModel deck in deckMap.Values)
			{
				if (deck.GetDeckUnit(userCharacter.InstanceID) != null) { return true; }
			}
			return false;
		}

		/// <summary>
		/// The favourite detection of the user when userCharacter is the favourite character,
		/// else null.
		/// </summary>
		public FavoriteCharacterDetectionModel GetFavoriteCharacter(IUserCharacter userCharacter)
		{
			FavoriteCharacterDetectionModel detector = new FavoriteCharacterDetectionModel();
			return detector.IsFavoriteCharacter(userCharacter) ? detector : null;
		}
	}
}
