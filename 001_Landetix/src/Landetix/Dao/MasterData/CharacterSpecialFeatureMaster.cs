/*
 * Finds the special features one character has in one event. Every entry matching both the event
 * ID and the character ID is returned, possibly none. The event ID is an int, unlike the uint
 * character ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterSpecialFeatureMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterSpecialFeatureMasterEntry>
	{
		public CharacterSpecialFeatureMaster(IList list) : base(list) {}
		public CharacterSpecialFeatureMaster(IDictionary dict) : base(dict) {}

		public IList<CharacterSpecialFeatureMasterEntry> FindByEventIDAndCharacterID(int eventID, uint characterID)
		{
			return GetAllMatchedEntry<CharacterSpecialFeatureMasterEntry>(e => e.EventID == eventID && e.CharacterID == characterID);
		}

	}
}
