/*
 * Deck model for regular decks that holds units of plain user characters.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	public class UserDeckModel : DeckModelBase<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter>
	{
		public UserDeckModel(UserDeckDataEntry userDeckDataEntry, byte deckID, byte unitNum, IList<UserDeckUnitModel> deckUnits) : base(userDeckDataEntry, deckID, unitNum, deckUnits)
		{
		}

		/// <summary>
		/// Drops the organized wrapper and forwards only its user character to the other
		/// SetCharacter overload. A null argument stays null.
		/// </summary>
		public override CharacterChange<IOrganizedUserCharacter> SetCharacter(byte unitID, byte slotID, IOrganizedUserCharacter userCharacterModel)
		{
			return this.SetCharacter(unitID, slotID, (userCharacterModel == null) ? null : userCharacterModel.UserCharacter);
		}
	}
}
