using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserDeckData : TeldaRel.Transaction.MutableDaoBase<UserDeckDataEntry>
	{
		public UserDeckData(IList list) : base(list) {}
		public UserDeckData(IDictionary dict) : base(dict) {}

		/// <summary> The deck's entry; a deck with none gets a new one with no name. </summary>
		public UserDeckDataEntry FindOrInit(byte deckID)
		{
			UserDeckDataEntry entry = GetEntry(deckID.ToString()) as UserDeckDataEntry;
			if (entry == null)
			{
				entry = new UserDeckDataEntry(deckID);
				InsertEntry(entry);
			}
			return entry;
		}

	}
}
