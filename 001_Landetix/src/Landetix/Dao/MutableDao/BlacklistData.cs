/*
 * Keeps the players the user has blacklisted, keyed by player ID, and lets callers add and remove
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BlacklistData : TeldaRel.Transaction.ImmutableDaoBase<BlacklistDataEntry>
	{
		public BlacklistData(IList list) : base(list) {}
		public BlacklistData(IDictionary dict) : base(dict) {}

		public void AddEntry(BlacklistDataEntry entry)
		{
			entryDict[entry.DictionaryKey] = entry;
		}

		/// <summary>
		/// Builds the same key as BlacklistDataEntry.DictionaryKey, so a player can be removed by
		/// ID alone.
		/// </summary>
		public void DeleteEntry(int playerID)
		{
			RemoveEntry(playerID.ToString());
		}

	}
}
