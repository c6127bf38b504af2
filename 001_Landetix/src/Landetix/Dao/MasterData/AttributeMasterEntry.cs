/*
 * Reads one attribute row: a name and whether the attribute is allowed in a deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AttributeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AttributeMasterEntry() {}

		public AttributeMasterEntry(IDictionary dict) : base(dict) {}

		public bool AllowedToBeInDeck { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// ToBoolean treats any nonzero number as true. A text value must read true or false,
			// in any case, or it throws FormatException.
			AllowedToBeInDeck = Convert.ToBoolean(dict["allowed_to_be_in_deck"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
