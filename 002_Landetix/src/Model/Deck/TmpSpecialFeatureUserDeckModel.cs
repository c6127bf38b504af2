/*
 * A deck model over temporary units whose slot edits accept organized event characters and store
 * only the event character inside them.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	public class TmpSpecialFeatureUserDeckModel : DeckModelBase<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter>
	{
		public TmpSpecialFeatureUserDeckModel(UserDeckDataEntry userDeckDataEntry, byte deckID, byte unitNum, IList<TmpSpecialFeatureUserDeckUnitModel> deckUnits) : base(userDeckDataEntry, deckID, unitNum, deckUnits)
		{
		}

		/// <summary>
		/// Unwraps the organized character to its event character, then hands off to the
		/// SetCharacter overload that takes that type. A null argument is passed on as null.
		/// </summary>
		public override CharacterChange<IOrganizedSpecialFeatureUserCharacter> SetCharacter(byte unitID, byte slotID, IOrganizedSpecialFeatureUserCharacter userCharacterModel)
		{
			return this.SetCharacter(unitID, slotID, (userCharacterModel == null) ? null : userCharacterModel.SpecialFeatureUserCharacter);
		}
	}
}
