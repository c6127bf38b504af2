using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckCharacterData : TeldaRel.Transaction.MutableDaoBase<UserDeckCharacterDataEntry>
	{
		public UserDeckCharacterData(IList list) : base(list) {}
		public UserDeckCharacterData(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The entry of the deck's unit's slot; a slot with none gets a new, empty one (character 0).
		/// </summary>
		public UserDeckCharacterDataEntry GetOrInit(byte deckID, byte unitID, byte slotID)
		{
			UserDeckCharacterDataEntry entry = GetFirstMatchedEntry<UserDeckCharacterDataEntry>(e => e.DeckID == deckID && e.UnitID == unitID && e.SlotID == slotID);
			if (entry == null)
			{
				uint id = NextID();
				entry = new UserDeckCharacterDataEntry(id) { DeckID = deckID, UnitID = unitID, SlotID = slotID };
				InsertEntry(entry);
			}
			return entry;
		}

	}
}
