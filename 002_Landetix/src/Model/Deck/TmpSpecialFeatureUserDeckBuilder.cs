/*
 * Builds temporary, editable deck models and pairs each with the stored deck header for the same
 * deck ID. The deck is either made from blank units of a requested shape or copied unit by unit
 * from an existing event deck.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	public class TmpSpecialFeatureUserDeckBuilder
	{
		public TmpSpecialFeatureUserDeckModel Build(byte deckID, byte unitNum, byte slotNum)
		{
			IList<TmpSpecialFeatureUserDeckUnitModel> deckUnits = new List<TmpSpecialFeatureUserDeckUnitModel>();
			TmpSpecialFeatureUserDeckUnitBuilder tmpSpecialFeatureUserDeckUnitBuilder = new TmpSpecialFeatureUserDeckUnitBuilder();
			// Units are numbered from 1 to unitNum, so a unitNum of zero gives a deck with no
			// units.
			for (byte unitID = 1; unitID <= unitNum; unitID += 1)
			{
				deckUnits.Add(tmpSpecialFeatureUserDeckUnitBuilder.BuildByUnitIDAndSlotNum(unitID, slotNum));
			}
			UserDeckData dao = DaoFacade.GetDao<UserDeckData>();
			UserDeckDataEntry userDeckDataEntry = dao.FindOrInit(deckID);
			return new TmpSpecialFeatureUserDeckModel(userDeckDataEntry, deckID, unitNum, deckUnits);
		}

		/// <summary>
		/// A temporary copy of an event deck: the same deck ID and header, each unit copied, so the
		/// swap scene can edit it without touching the stored deck.
		/// </summary>
		public TmpSpecialFeatureUserDeckModel BuildBySpecialFeatureDeckModel(IDeck<SpecialFeatureUserDeckUnitModel, Landetix.Model.Character.IOrganizedSpecialFeatureUserCharacter, Landetix.Model.Character.ISpecialFeatureUserCharacter> deck)
		{
			IList<TmpSpecialFeatureUserDeckUnitModel> deckUnits = new List<TmpSpecialFeatureUserDeckUnitModel>();
			TmpSpecialFeatureUserDeckUnitBuilder tmpSpecialFeatureUserDeckUnitBuilder = new TmpSpecialFeatureUserDeckUnitBuilder();
			foreach (SpecialFeatureUserDeckUnitModel unit in deck.DeckUnits)
			{
				deckUnits.Add(tmpSpecialFeatureUserDeckUnitBuilder.BuildBySpecialFeatureDeckUnitModel(unit));
			}
			// The header is looked up again by deck ID through the data access object instead of
			// being taken from the source deck object.
			UserDeckDataEntry userDeckDataEntry = DaoFacade.GetDao<UserDeckData>().FindOrInit(deck.DeckID);
			return new TmpSpecialFeatureUserDeckModel(userDeckDataEntry, deck.DeckID, deck.UnitNum, deckUnits);
		}
	}
}
