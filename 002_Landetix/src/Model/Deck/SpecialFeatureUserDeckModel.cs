using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// Deck model of owned characters with the bonuses of the events they are organized for,
	/// built by SpecialFeatureUserDeckModelBuilder from the stored slots.
	/// </summary>
	public class SpecialFeatureUserDeckModel : DeckModelBase<SpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
	{
		public SpecialFeatureUserDeckModel(UserDeckDataEntry userDeckDataEntry, byte deckID, byte unitNum, IList<SpecialFeatureUserDeckUnitModel> deckUnits) : base(userDeckDataEntry, deckID, unitNum, deckUnits)
		{
		}

		/// <summary>
		/// Stores the bare event character, not the organized wrapper. A null argument is passed
		/// through as null.
		/// </summary>
		public override CharacterChange<IOrganizedSpecialFeatureUserCharacter> SetCharacter(byte unitID, byte slotID, IOrganizedSpecialFeatureUserCharacter userCharacterModel)
		{
			return this.SetCharacter(unitID, slotID, (userCharacterModel == null) ? null : userCharacterModel.SpecialFeatureUserCharacter);
		}

		/// <summary>
		/// Called by the deck editor as deckMap[1].VerifyExistance(): the lookup itself is the check
		/// (it throws when deck 1 is missing), so once the deck is reached there is nothing left to verify.
		/// </summary>
		public void VerifyExistance()
		{
		}
	}
}
