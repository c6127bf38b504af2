/*
 * Places one owned character into a deck, recording the deck, unit and slot it fills and the user
 * character that fills it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckCharacterDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserDeckCharacterDataEntry() {}

		public UserDeckCharacterDataEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Only ID is set; the deck, slot, unit and character stay 0.
		/// </summary>
		public UserDeckCharacterDataEntry(uint id)
		{
			ID = id;
		}

		public byte DeckID { get; set; }

		public byte SlotID { get; set; }

		public byte UnitID { get; set; }

		public uint UserCharacterID { get; set; }

		public override void Init(IDictionary dict)
		{
			// deck_id, slot_id and unit_id must fit a byte (0 to 255); larger or negative values
			// throw OverflowException.
			ID = Convert.ToUInt32(dict["id"]);
			DeckID = Convert.ToByte(dict["deck_id"]);
			SlotID = Convert.ToByte(dict["slot_id"]);
			UnitID = Convert.ToByte(dict["unit_id"]);
			UserCharacterID = Convert.ToUInt32(dict["user_character_id"]);
		}
	}
}
