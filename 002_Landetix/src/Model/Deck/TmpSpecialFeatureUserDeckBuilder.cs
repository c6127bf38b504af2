using Landetix.Dao.PlayerData;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;

namespace Landetix.Model.Deck
{
	public class TmpSpecialFeatureUserDeckBuilder
	{
		/// <summary>
		/// Builds a deck with unitNum units of slotNum slots, with unit IDs numbered from 1;
		/// unitNum 0 gives no units.
		/// </summary>
		public TmpSpecialFeatureUserDeckModel Build(byte deckID, byte unitNum, byte slotNum)
		{
			IList<TmpSpecialFeatureUserDeckUnitModel> list = new List<TmpSpecialFeatureUserDeckUnitModel>();
			TmpSpecialFeatureUserDeckUnitBuilder tmpSpecialFeatureUserDeckUnitBuilder = new TmpSpecialFeatureUserDeckUnitBuilder();
			for (byte b = 1; b <= unitNum; b += 1)
			{
				list.Add(tmpSpecialFeatureUserDeckUnitBuilder.BuildByUnitIDAndSlotNum(b, slotNum));
			}
			UserDeckData dao = DaoFacade.GetDao<UserDeckData>();
			// FindOrInit supplies a deck header even when none has been stored for this ID.
			UserDeckDataEntry userDeckDataEntry = dao.FindOrInit(deckID);
			return new TmpSpecialFeatureUserDeckModel(userDeckDataEntry, deckID, unitNum, list);
		}
	}
}
